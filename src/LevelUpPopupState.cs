/*
 * Drives the level-up popup. OpenPopup fills the view with the new level, the buildings that
 * unlock at that level and the reward, plays the level-up clip with the music turned down, and
 * removes the banner. Enter tracks a screen view and adds the extra buttons from ChangeText. A
 * successful reward video sets isThreeReward, and Leave then grants the triple reward instead of
 * the normal one and clears the flag. ShowFullVideo offers the video past level 5, and declining
 * or dismissing the offer both end in ActivationEvent, which clicks the cloned continue button.
 */
using System;
using System.Collections.Generic;
using LanvoRix;
using CIG;
using CIG.Translation;
using UnityEngine.UI;
using IXBERO.Core;
using UnityEngine;
using UnityEngine.SceneManagement;



public class LevelUpPopupState : PopupBaseState
{
    /// <summary>
    /// Cached in Init and used by Leave, so Init must run before Leave.
    /// </summary>
    CIGGameState _gameState;
    public bool isThreeReward;
    /// <summary>
    /// Set in OpenPopup. ShowFullVideo resets it to 0, so the offer appears at most once per
    /// opening.
    /// </summary>
    public int _currectLevel;
    public Action _LevelUPReward;
    public Button _btn;
    public Button.ButtonClickedEvent _clickedEvent;
    public static Button.ButtonClickedEvent clickedEvent;

    /// <summary>
    /// Assigned in ChangeText and used by ActivationEvent, so a "Continue" label must have been
    /// found during Enter before ActivationEvent runs.
    /// </summary>
    public GameObject gameObject3;
    public override void Init()
    {
        base.Init();
        _gameState = SingletonMonobehaviour<GameState>.InstanceAs<CIGGameState>();
    }

    public override void OpenPopup(PopupRequest request)
    {
        base.OpenPopup(request);

        LevelUpPopupRequest levelUpRequest = (LevelUpPopupRequest)request;
        UpdateElements(levelUpRequest.Level, levelUpRequest.Reward);
        var clip = CIGAudioManager.Instance.PlayClip(CIGEnums.Clip.LevelUp);
        // Music volume drops to 0.2 for the length of the level-up clip.
        CIGAudioManager.Instance.SetMusicVolume(0.2f, clip.length);
        YcoolSDKManager.instance.DestroyBanner(false);
        _currectLevel = levelUpRequest.Level;
    }

    private void ChangeText()
    {
        // This searches every active Text in the scene, so any label containing "Continue"
        // matches, not only this popup's. Each match gets two clones of its parent button. The
        // first clone drops the copied close action and only starts the reward video. The
        // second clone is kept in gameObject3, and ActivationEvent fires its click.
        Text[] textArr = FindObjectsOfType<Text>();
        for (int i = 0; i < textArr.Length; i++)
        {
            if (textArr[i].text.Contains("Continue"))
            {
                textArr[i].text = "直接领取";
                GameObject continueButton = textArr[i].gameObject.transform.parent.gameObject;   
                GameObject videoButton = GameObject.Instantiate(continueButton, continueButton.transform.parent);
                // Positions are in the local space of the original button's parent.
                videoButton.transform.localPosition = new Vector3(450, -355, 0);
                gameObject3 = GameObject.Instantiate(continueButton, continueButton.transform.parent);
                gameObject3.transform.localPosition = new Vector3(1450, -355, 0);
                videoButton.GetComponentInChildren<Text>().text = "三十倍奖励";
                videoButton.GetComponent<Button>().onClick = new Button.ButtonClickedEvent();
                videoButton.GetComponent<Button>().onClick.AddListener(WatchRewardVideo);
            }
        }
    }

    public override void Enter(State oldState, bool openView)
    {
        base.Enter(oldState, openView);
        Singleton<LanvoRix.Tracking.Trackers>.Instance.Track(new LanvoRix.Tracking.ScreenView("LevelUp"));
        ChangeText();
    }

    public override void Leave(State newState)
    {
        // Both branches call base.Leave before granting. Example: after a successful video,
        // isThreeReward is true, so GiveLevelUpRewardThree runs and the flag goes back to false
        // for the next level-up.
        if(!isThreeReward)
        {
            base.Leave(newState);
            Debug.Log("newState:" + newState);
            _gameState.GiveLevelUpReward();
        }
        else
        {
            base.Leave(newState);
            _gameState.GiveLevelUpRewardThree();
            isThreeReward = false;
        }
    }

    private void UpdateElements(int level, Currencies newReward)
    {
        // Find buildings which have this level as unlock level
        List<CIGBuilding> allBuildings = SingletonMonobehaviour<GameStats>.InstanceAs<CIGGameStats>().AllBuildings;
        List<CIGBuilding> newBuildings = new List<CIGBuilding>();
        for (int i = 0, e = allBuildings.Count; i < e; ++i)
        {
            CIGBuilding building = allBuildings[i];
            // BinarySearch needs unlockLevels sorted ascending, and a non-negative result means
            // the level is present. Example: {3, 10, 20} with level 10 gives index 1, so the
            // building is listed.
            bool isUnlock = Array.BinarySearch(building.unlockLevels, level) >= 0;
            if (isUnlock)
            {
                newBuildings.Add(building);
            }
        }

        ((LevelUpPopupView)View).Show(level,
            Localization.Concat(
                Localization.Key("reward_congratulations"), Localization.Literal(" "),
                Localization.Format(Localization.Key("you_have_reached_level"), Localization.Integer(level)), Localization.Literal("!")),
            newBuildings,
            newReward);
        // Example: level 7 posts "Player_Level_7" to TrackEvent.
        YcoolSDKManager.instance.PostEvent("等级", "玩家等级_" + level.ToString());
        YcoolSDKManager.instance.TrackEvent("Level", "Player_Level_" + level.ToString());
    }

    /// <summary>
    /// 显示全屏视频
    /// </summary>
    public void ShowFullVideo()
    {
        // At level 5 or below the offer is skipped and ActivationEvent runs straight away.
        if (_currectLevel > 5)
        {
            YcoolSDKManager.instance.PostEvent("全屏视频", "等级提升-请求");
            YcoolSDKManager.instance.TrackEvent("FullVideo", "level_up_request");
#pragma warning disable
            PopupManager.Instance.RequestPopup(new GenericPopupRequest(
             Localization.Key(""),
             Localization.Key("三十倍奖励.\n错过即失去"),
             Localization.Key("回心转意"),
             Localization.Key("老子有钱"),
             null,
              () =>
              {
                  WatchRewardVideo();
              },
             () =>
             {
                 ActivationEvent();
             },
             () =>
             {
                 ActivationEvent();
             },
             dismissable: true,
             forceShow: false));

            // Reset to 0, so a second call during the same opening goes directly to
            // ActivationEvent.
            _currectLevel = 0;
        }
        else
        {
            ActivationEvent();
        }
    }


    /// <summary>
    /// 观看视频
    /// </summary>
    public void WatchRewardVideo()
    {
        YcoolSDKManager.instance.PostEvent("激励视频", "等级三倍奖励-请求");
        YcoolSDKManager.instance.TrackEvent("RewardVideo", "level_up_three_reward_request");
        // EnableTripleReward only sets the flag, and only once the video succeeds. The reward
        // itself is given in Leave.
        YcoolSDKManager.instance.WatchVideoSuccess(EnableTripleReward, 6);
    }

    /// <summary>
    /// 三倍奖励
    /// </summary>
    public void EnableTripleReward()
    {
        isThreeReward = true;

    }

    private void ActivationEvent()
    {
        // Runs whatever click listeners the cloned button carries, as if it had been pressed.
        gameObject3.GetComponent<Button>().onClick.Invoke();
    }
}
