/*
 * Displays one quest row and lets the player collect its reward. Initialize takes a parent
 * dependency and takes its first incomplete child as the current level. The row then listens to
 * achievement and progress events from both and redraws description, progress bar, reward and one
 * of five button looks. Claiming runs an animation coroutine that grants the level reward, plus
 * the quest reward if the quest is achieved and unclaimed, marks both claimed, then moves to the
 * next level. A cloned doubling button, made a frame after the can-claim look, runs the same
 * collection with doubled currencies after a successful video.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using CIG;
using CIG.Translation;
using IXBERO.Core;
using LanvoRix;
using LanvoRix.Ads;
using Engine.DependencyTree;

/*
 * 任务条目
 */
public class QuestItem : MonoBehaviour {
	/*
	 * 可修改部分
	 */
	[SerializeField] private LocalizedText _description = null; // "描述"文本
	[SerializeField] private LocalizedText _rewardLabel = null; // "奖励"文本
	[SerializeField] private Image _questTypeIcon = null;       // 普通任务、每日任务图标
	[SerializeField] private Image _questDoneIcon = null;       // 已完成任务图标（一个绿勾）
	[SerializeField] private Text _progressLabel = null;        // "进度"文本
	[SerializeField] private Slider _progressBar = null;        // 进度条
	[SerializeField] private Image _progressBarFill = null;     // 进度条中的填充部分
	/// <summary>
	/// Shown while the current level's reward is unclaimed or the whole row is finished; hidden
	/// otherwise by ShowLevel.
	/// </summary>
	[SerializeField] private GameObject _rewardContainer = null;// "奖励"容器，用于判断
	[SerializeField] private Image _goldIcon = null;            // 金币图标
	[SerializeField] private Image _xpIcon = null;              // "XP"图标（一个绿星）
	[SerializeField] private Image _cashIcon = null;            // 牌"CASH"图标
	[SerializeField] private InteractableButton _claimRewardButton = null;  // "领取奖励"按钮
	[SerializeField] private LocalizedText _claimRewardButtonText = null;   // 按钮文本
	[SerializeField] private Image _claimRewardBanner = null;   // "领取任务奖励"条幅
	[SerializeField] private Text _claimRewardBannerText = null;// 条幅文本
	[SerializeField] private CurrencyAnimationSource _currencyAnimationSource = null;   // 货币获取动画
	[SerializeField] private Tweening.Tweener _bannerTweener = null;    // 条幅领取奖励动画
	[SerializeField] private ParticleSystem _bannerParticles = null;    // 条幅领取奖励到粒子系统
	[SerializeField] private Tweening.Tweener _textTweener = null;     // 条幅领取奖励文本动画
	/*
	 * 可修改部分
	 */

	private Dependency _quest = null;   // 任务（大目标，如：战斗、波、金币……）
	/// <summary>
	/// Re-picked by FindCurrentLevel as the quest's first incomplete child; while null, ShowLevel
	/// changes nothing and IsFinished falls back to the quest.
	/// </summary>
	private Dependency _level = null;   // 进度（小目标，如：战斗次数、认领的波次、黄金：21、XXXX……）

	private void Awake() {
		// Done in Awake, so it runs once per instance no matter how often Initialize is called.
		_currencyAnimationSource.Init(this);    // 初始化获取钱的动画
	}

	// 初始化状态
	public void Initialize(Dependency quest) {
		// ShowQuest reads _quest.SpriteName without a null check, so callers are expected to pass
		// a non-null quest.
		_quest = quest; // 包含所有每个子进度的父任务
		if (_quest != null) {
			_quest.AchievedChangedEvent += OnAchievedChanged;   // 订阅任务完成事件
		}

		// Removing first keeps at most one video subscription when Initialize runs again; removing
		// a handler that was never added does nothing.
		CIGVideoManager.Instance.VideoAvailabilityChangedEvent -= OnVideoAvailabilityChanged;   // 取消订阅【广告可用】事件
		// 广告任务
		if (IsVideoQuest) {
			CIGVideoManager.Instance.VideoAvailabilityChangedEvent += OnVideoAvailabilityChanged; // 订阅【广告可用】事件

		}

		// Refreshes the icon, re-picks the level and subscribes to it, then draws the row.
		ShowQuest();
	}

	public void OnDestroy() {
		if (_quest != null) {
			_quest.AchievedChangedEvent -= OnAchievedChanged;   // 取消订阅【任务完成】事件
		}

		if (_level != null) {   // 取消订阅
			_level.AchievedChangedEvent -= OnAchievedChanged;
			_level.ProgressValueChangedEvent -= OnProgressChanged;
		}

		// Guarded by IsAvailable, unlike Initialize, which uses Instance directly.
		if (CIGVideoManager.IsAvailable) {
			CIGVideoManager.Instance.VideoAvailabilityChangedEvent -= OnVideoAvailabilityChanged;
		}

		_quest = null;
		_level = null;
	}

	public bool IsVideoQuest {
		// A substring match, so any identifier containing that text makes the row a video quest.
		get { return _quest != null && _quest.Identifier.Contains("videos_gold"); }
	}

	// 任务是否结束
	public bool IsFinished {
		// Example: a level that is achieved but not yet claimed gives false; with no level, the
		// parent quest's flags decide.
		get {
			// 进度完成且奖励已认领，或任务完成且奖励已认领，任务结束
			return _level != null ? _level.IsAchieved && _level.RewardClaimed : _quest.IsAchieved && _quest.RewardClaimed;
		}
	}

	// 领取奖励按钮点击时，这里领取单倍奖励
	public void OnClaimRewardClicked() {
		// The level path wins; the video branch runs only when the level is not claimable, and it
		// only records a watch and disables the button without granting anything.
		if (_level != null && !_level.RewardClaimed && _level.IsAchieved) {
			StartCoroutine(CollectRoutine());   // 领取奖励
		}
		else if (IsVideoQuest && _claimRewardButton.Interactable) {   // 不是进度，是广告任务，且"领取奖励"按钮可点击
			if (GameStats.IsAvailable) {
				GameStats.InstanceAs<CIGGameStats>().RegisterVideoWatchedEvent();   //	注册视频观看次数 
			}
			_claimRewardButton.Interactable = false;
		}
	}

	// 任务进度完成，可以领取奖励，隐藏进度条显示领取奖励按钮
	public void UpdateLookCanClaim() {
		// Unlike the other looks, this one keeps the doubling clone and asks CreateBtn to make one
		// if none exists.
		_claimRewardButton.gameObject.SetActive(true);
		_claimRewardButton.Interactable = true;
		_claimRewardBanner.gameObject.SetActive(true);
		_progressBar.gameObject.SetActive(false);
		_questDoneIcon.enabled = true;
		_claimRewardButtonText.LocalizedString = Localization.Key("rewards.collect");
		StartCoroutine(CreateBtn());
	}

	// 任务进度未完成，显示进度条，隐藏领取奖励按钮
	public void UpdateLookQuestInProgress() {
		_claimRewardButton.gameObject.SetActive(false);
		_claimRewardButton.Interactable = false;
		_claimRewardBanner.gameObject.SetActive(false);
		_progressBar.gameObject.SetActive(true);
		_questDoneIcon.enabled = false;

		// The doubling clone belongs only to the can-claim look; CreateBtn makes a fresh one next
		// time that look is shown.
		Destroy(doubleClaimRewardButton);
	}

	// 任务完成，显示绿色打勾图标
	public void UpdateLookQuestDone() {
		_claimRewardButton.gameObject.SetActive(false);
		_claimRewardButton.Interactable = false;
		_claimRewardBanner.gameObject.SetActive(false);
		_progressBar.gameObject.SetActive(true);
		_questDoneIcon.enabled = true;

		Destroy(doubleClaimRewardButton);
	}

	// （广告）任务可以领取奖励，显示领取奖励按钮
	public void UpdateLookCanPlayVideo() {
		// Differs from UpdateLookCanNotPlayVideo only in making the button interactable.
		_claimRewardButton.gameObject.SetActive(true);
		_claimRewardButton.Interactable = true;
		_claimRewardBanner.gameObject.SetActive(false);
		_progressBar.gameObject.SetActive(false);
		_questDoneIcon.enabled = false;
		_claimRewardButtonText.LocalizedString = Localization.Key("play");  // 播放按钮
	}

	// （广告）任务当前不能领取奖励，显示领取奖励按钮但不能点击
	public void UpdateLookCanNotPlayVideo() {
		_claimRewardButton.gameObject.SetActive(true);
		_claimRewardButton.Interactable = false;
		_claimRewardBanner.gameObject.SetActive(false);
		_progressBar.gameObject.SetActive(false);
		_questDoneIcon.enabled = false;
		_claimRewardButtonText.LocalizedString = Localization.Key("play");  // 播放按钮
	}

	private void OnVideoAvailabilityChanged(bool available) {
		if (IsVideoQuest) {
			// Only toggles button visibility; the button text and interactable state set by
			// ShowLevel stay as they were.
			_claimRewardButton.gameObject.SetActive(available && VideoRewards2Manager.Instance.CanGetVideoRewardNow());
		}
	}

	// 查找当前的进度（没有领取奖励的进度）
	private void FindCurrentLevel() {
		if (_level != null) {   // 取消订阅
			_level.AchievedChangedEvent -= OnAchievedChanged;
			_level.ProgressValueChangedEvent -= OnProgressChanged;
		}

		_level = null;
		// 获取任务未完成的子进度（_quest父任务的子进度）
		if (_quest != null) {
			// Subscriptions on the previous level were removed above, so only the current level
			// can redraw the row.
			_level = _quest.GetFirstIncompledChild();
		}

		if (_level != null) {   // 订阅任务完成事件和任务进度事件
			_level.AchievedChangedEvent += OnAchievedChanged;
			_level.ProgressValueChangedEvent += OnProgressChanged;
		}

		ShowLevel();   // 展示
	}

	// 展示大任务（每日任务、一般任务之类的进度信息）
	private void ShowQuest() {
		// Reactivates the row even if it was hidden.
		gameObject.SetActive(true); // 显示条目
		// 根据任务类型显示不同的图标
		_questTypeIcon.sprite = QuestSpriteAssetCollection.Instance.GetAsset(_quest.SpriteName);
		FindCurrentLevel();
	}

	// 配置展示单个任务条目
	private void ShowLevel() {
		if (_level != null) {
			// 使用子进度或者父任务的文本，变量Dependency
			Dependency data = _level;
			// Title text falls back from level to quest, but format arguments and the
			// singular/plural count always come from the level.
			if (!data.HasTitle) {
				data = _quest;
			}

			if (!data.HasTitle) {
				_description.LocalizedString = Localization.EmptyLocalizedString;   // 没有获取到本地化文本，设置提示
			}
			else if (data.IsQuantityTitle) {  // 是小目标
				// Example: a level with ProgressMaximumValue 1 uses TitleSingular; a maximum of 5
				// uses TitlePlural.
				if (CIGUtilities.IsSingular(_level.ProgressMaximumValue)) { // "1"只有一个（"一个rusk攻击"）
					SetDescription(Localization.Format(Localization.Key(data.TitleSingular), _level.TitleArguments));
				}
				else {  // 非"1"是多个目标
					SetDescription(Localization.Format(Localization.Key(data.TitlePlural), _level.TitleArguments));
				}
			}
			else {
				SetDescription(Localization.Format(Localization.Key(data.Title), _level.TitleArguments));
			}


			int value, maximumValue;    // 进度值，进度最大值
			if (_level.IsAchieved) {    // 当前进度完成了
				// An achieved level always shows a full bar, whatever ProgressValue holds; once
				// claimed, the bar is hidden.
				value = maximumValue = _level.ProgressMaximumValue; // 都是最大值
				// 奖励已经领取了
				if (_level.RewardClaimed) {
					_progressBar.gameObject.SetActive(false);   // 隐藏进度条
				}
			}
			else {
				value = _level.ProgressValue;           // 当前进度值
				maximumValue = _level.ProgressMaximumValue; // 最大进度值
				_progressBar.gameObject.SetActive(true);    // 显示进度条
			}

			// Example: value 3 of maximum 10 gives 0.3.
			_progressBar.value = (float)value / maximumValue;   // 设置进度条的值，范围：[0, 1]
			// 显示进度条进度
			_progressBarFill.enabled = value > 0;   // 有进度值的话

			// 获取进度条文本
			int visibleValue = Mathf.FloorToInt(value / _level.ValueModifier);
			// ValueModifier scales the numbers shown without changing the bar; e.g. 2500 / 100
			// shows as 25.
			int visibleMaximumValue = Mathf.FloorToInt(maximumValue / _level.ValueModifier);
			_progressLabel.text = string.Format("{0} / {1}", Localization.Integer(visibleValue).Translate(), Localization.Integer(visibleMaximumValue).Translate());

			// 展示的UI界面区别
			if (_level.IsAchieved && !_level.RewardClaimed) {   // 当前进度已完成，且奖励未领取
				// Priority: claimable level, then video quest, then finished, then in progress.
				UpdateLookCanClaim();
			}
			else if (IsVideoQuest) {    // 非正常进度，是广告任务
				// 当前游戏的广告可以播放且现在可以获得视频奖励
				if (CIGVideoManager.Instance.VideoAvailable && VideoRewards2Manager.Instance.CanGetVideoRewardNow()) {
					UpdateLookCanPlayVideo();
				}
				else {
					UpdateLookCanNotPlayVideo();
				}
			}
			else if (IsFinished) {  // 当前任务所有子进度全部已完成
				UpdateLookQuestDone();
			}
			else {  // 不是广告任务，且任务还没有全部完成
				UpdateLookQuestInProgress();
			}

			// 是否显示"奖励"容器
			if (!_level.RewardClaimed || IsFinished) {  
				// UpdateReward reads the current level's reward only; the quest reward added at
				// collection is not shown here.
				_rewardContainer.SetActive(true);
				UpdateReward(_level.Reward);    // 更新奖励数量的信息
			}
			else {
				_rewardLabel.LocalizedString = Localization.EmptyLocalizedString;
				_rewardContainer.SetActive(false);
			}
		}
	}

	private void SetDescription(ILocalizedString format) {
		try {
			// If the assignment throws while formatting, the description is left empty and the
			// failing format and culture are logged.
			_description.LocalizedString = format;
		} 
		catch {
			_description.LocalizedString = Localization.EmptyLocalizedString;
			Debug.LogErrorFormat("QuestItem failed to format localization. {0}. Current culture: {1}", format.ToString(), Localization.CurrentCulture);
		}
	}

	private void UpdateReward(Currencies reward) {
		bool hasCash = CIGUtilities.HasCash(reward);
		bool hasGold = CIGUtilities.HasGold(reward);

		// One amount is shown with priority Cash, then Gold, then XP; a reward with both cash and
		// gold shows only the cash amount and cash icon.
		_rewardLabel.LocalizedString = Localization.Integer(reward.GetValue(hasCash ? "Cash" : (hasGold ? "Gold" : "XP")));
		
		_goldIcon.gameObject.SetActive(hasGold && !hasCash);
		_cashIcon.gameObject.SetActive(hasCash);
		_xpIcon.gameObject.SetActive(!hasGold && !hasCash);
	}

	private void OnAchievedChanged(Dependency dependency, bool achieved) {
		// A quest change triggers a full refresh including re-picking the level; a level change
		// only redraws.
		if (dependency == _quest) {
			ShowQuest();
		}
		else if (dependency == _level) {
			ShowLevel();
		}
	}

	private void OnProgressChanged(Dependency dependency, int progress) {
		// The progress argument is ignored; ShowLevel reads the values directly from _level.
		ShowLevel();
	}
	
	private IEnumerator CollectRoutine() {
		// Timeline: banner tween starts, particles and text after 0.2 s, currencies granted 1 s
		// later, then after another second it waits for all three animations.
		CIGAudioManager.Instance.PlayClip(CIGEnums.Clip.QuestComplete); // 播放任务完成音乐

		Currencies reward = _level.Reward;  // 子进度的奖励值
		// Fold in the quest reward when this claim completes the quest, so it is granted once
		// together with the level.
		if (_quest.IsAchieved && !_quest.RewardClaimed) {   // 父任务已经完成了且奖励还没有领取
			reward += _quest.Reward;    // 大任务的奖励也加上
		}

		// Kept so the banner and its text can be restored after the animation.
		Material defaultMaterial = _claimRewardBanner.material; // 保存预制体原材料
		Material transparentMaterialAsset = MaterialAssetCollection.Instance.GetAsset(CIGEnums.MaterialType.UITransparent);    // 获取透明材质 
		// Undoes the 15-unit raise of the "Description" sibling and the 10-unit drop of the claim
		// button made in CreateBtn; the offsets must stay equal or they drift with each claim.
		_claimRewardButton.transform.parent.Find("Description").localPosition -= new Vector3(0, 15, 0);
		_claimRewardButton.transform.localPosition += new Vector3(0, 10, 0);
		// 两个都使用透明材质
		_claimRewardBanner.material = transparentMaterialAsset;
		_claimRewardBannerText.material = transparentMaterialAsset;
		_bannerTweener.Play();

		_progressBar.gameObject.SetActive(true);    // 显示进度条

		_claimRewardButton.gameObject.SetActive(false); // 隐藏任务领取按钮

		// Removed before the first wait; while RewardClaimed is still false, a tap on it could
		// start a second collection.
		Destroy(doubleClaimRewardButton);
		yield return new WaitForSeconds(0.2f);
		_bannerParticles.Play();    // 粒子播放
		_textTweener.Play();        // 动画播放

		yield return new WaitForSeconds(1f);
		if (!reward.IsEmpty()) {	// 射出代币到画面
			// Empty rewards skip granting and the rating trigger, but the claimed flags below are
			// still set.
			GameState.InstanceAs<CIGGameState>().EarnCurrencies(reward, this);
			ServiceLocator.Find<Messenger>().Invoke(new InterestingRatingTriggerEvent<CIGInterestingRatingTriggerEventType>(CIGInterestingRatingTriggerEventType.ClaimedAchievementAward));
		}

		// OnClaimRewardClicked and GiveReward read this flag, so a level can be collected only
		// once.
		_level.RewardClaimed = true;    // 设置进度任务已经领取了
		if (_quest.IsAchieved) {    // 如果父任务完成了
			_quest.RewardClaimed = true;    // 任务也领取了
			// The analytics event is sent only for the active daily quest.
			if (CIGDailyQuestManager.Instance.IsActiveDailyQuest(_quest)) {
				MultiplatformManager.Instance.NativeBindings.GoogleAnalyticsSendEvent("DailyQuests", _quest.Identifier, "Claimed", 1);
			}
		}
		
		yield return new WaitForSeconds(1f);
		yield return new WaitWhile(() => _bannerTweener.IsPlaying);
	    yield return new WaitWhile(() => _bannerParticles.isPlaying);
	    yield return new WaitWhile(() => _textTweener.IsPlaying);

	    _bannerTweener.Reset(false); // 重置banner动画
        _textTweener.Reset(false); // 重置文本动画
        _progressBar.gameObject.SetActive(false);   // 隐藏进度条
        _claimRewardButton.gameObject.SetActive(true);  // 显示领取按钮
        _claimRewardBanner.material = defaultMaterial;
        _claimRewardBannerText.material = defaultMaterial;
        // ShowQuest also refreshes the icon and row visibility before calling FindCurrentLevel;
        // otherwise FindCurrentLevel moves straight on to the next incomplete level.
        if (_quest.IsAchieved) {    // 任务完成了
            ShowQuest();    // 检查任务能不能领取
        }
        else {  // 任务没完成
            FindCurrentLevel();
        }
	}

	/// <summary>
	/// Same steps and timing as CollectRoutine; only the granted currencies are doubled.
	/// </summary>
	private IEnumerator CollectDoubleRoutine() {
		CIGAudioManager.Instance.PlayClip(CIGEnums.Clip.QuestComplete); // 播放任务完成音乐

		Currencies reward = _level.Reward;  // 子进度的奖励值
		if (_quest.IsAchieved && !_quest.RewardClaimed) {   // 父任务已经完成了且奖励还没有领取
			reward += _quest.Reward;    // 大任务的奖励也加上
		}

		Material defaultMaterial = _claimRewardBanner.material; // 保存预制体原材料
		Material transparentMaterialAsset = MaterialAssetCollection.Instance.GetAsset(CIGEnums.MaterialType.UITransparent);    // 获取透明材质 
		// Same offsets as CreateBtn, undone here just as in CollectRoutine.
		_claimRewardButton.transform.parent.Find("Description").localPosition -= new Vector3(0, 15, 0);
		_claimRewardButton.transform.localPosition += new Vector3(0, 10, 0);
		// 两个都使用透明材质
		_claimRewardBanner.material = transparentMaterialAsset;
		_claimRewardBannerText.material = transparentMaterialAsset;
		_bannerTweener.Play();

		_progressBar.gameObject.SetActive(true);    // 显示进度条

		_claimRewardButton.gameObject.SetActive(false); // 隐藏任务领取按钮

		Destroy(doubleClaimRewardButton);
		yield return new WaitForSeconds(0.2f);
		_bannerParticles.Play();    // 粒子播放
		_textTweener.Play();        // 动画播放

		yield return new WaitForSeconds(1f);
		if (!reward.IsEmpty()) {	// 射出代币到画面
			// The doubling also covers the quest reward when it was folded in above.
			GameState.InstanceAs<CIGGameState>().EarnCurrencies(reward * 2, this);
			ServiceLocator.Find<Messenger>().Invoke(new InterestingRatingTriggerEvent<CIGInterestingRatingTriggerEventType>(CIGInterestingRatingTriggerEventType.ClaimedAchievementAward));
		}

		_level.RewardClaimed = true;    // 设置进度任务已经领取了
		if (_quest.IsAchieved) {    // 如果父任务完成了
			_quest.RewardClaimed = true;    // 任务也领取了
			if (CIGDailyQuestManager.Instance.IsActiveDailyQuest(_quest)) {
				MultiplatformManager.Instance.NativeBindings.GoogleAnalyticsSendEvent("DailyQuests", _quest.Identifier, "Claimed", 1);
			}
		}
		
		yield return new WaitForSeconds(1f);
		yield return new WaitWhile(() => _bannerTweener.IsPlaying);
	    yield return new WaitWhile(() => _bannerParticles.isPlaying);
	    yield return new WaitWhile(() => _textTweener.IsPlaying);

	    _bannerTweener.Reset(false); // 重置banner动画
        _textTweener.Reset(false); // 重置文本动画
        _progressBar.gameObject.SetActive(false);   // 隐藏进度条
        _claimRewardButton.gameObject.SetActive(true);  // 显示领取按钮
        _claimRewardBanner.material = defaultMaterial;
        _claimRewardBannerText.material = defaultMaterial;
        if (_quest.IsAchieved) {    // 任务完成了
            ShowQuest();    // 检查任务能不能领取
        }
        else {  // 任务没完成
            FindCurrentLevel();
        }
	}

	/// <summary>
	/// Null while no doubling clone exists; CreateBtn checks this to make only one.
	/// </summary>
	GameObject doubleClaimRewardButton;
	public void ShowDoubleReward() {
		YcoolSDKManager.instance.PostEvent("激励视频", "任务和成就-请求");
		YcoolSDKManager.instance.TrackEvent("RewardVideo", "quest_or_achive_request");
		// WatchDoubleRewardSuccess is the callback on a successful video; nothing is granted
		// otherwise.
		YcoolSDKManager.instance.WatchVideoSuccess(WatchDoubleRewardSuccess, 7);				// 观看视频
	}

	IEnumerator CreateBtn() {
		// Deferred to the end of the frame in which UpdateLookCanClaim ran.
		yield return new WaitForEndOfFrame();
		// The doubling button is a clone of the claim button, made only once per visible claim
		// state and destroyed by the other looks and by the collect routines. The description and
		// the claim button are shifted with it, and the collect routines shift them back.
		if (doubleClaimRewardButton == null) {
			_claimRewardButton.transform.parent.Find("Description").localPosition += new Vector3(0, 15, 0);
			_claimRewardButton.transform.localPosition -= new Vector3(0, 10, 0);
			doubleClaimRewardButton = Instantiate(_claimRewardButton.gameObject, _claimRewardButton.transform.parent).gameObject;
			// Placed 40 units above the claim button, which was itself moved down 10.
			doubleClaimRewardButton.transform.localPosition += new Vector3(0, 40, 0);
			// The copied Button is destroyed and a new one added a frame later, so the clone
			// carries only the ShowDoubleReward listener and none copied from the original.
			Destroy(doubleClaimRewardButton.GetComponent<Button>());
			yield return new WaitForEndOfFrame();
			doubleClaimRewardButton.AddComponent<Button>();
			// Relies on the cloned button having a child named "Text" with a LocalizedText.
			doubleClaimRewardButton.transform.Find("Text").GetComponent<LocalizedText>().LocalizedString = Localization.Key("rewards.collect_double");
			doubleClaimRewardButton.GetComponent<Button>().onClick.AddListener(ShowDoubleReward);
		}
	}

	public void WatchDoubleRewardSuccess() {
		// Run as a coroutine so the collection starts at the end of a frame, not inside the
		// callback.
		StartCoroutine(GiveReward());
	}

	private IEnumerator GiveReward() {
		yield return new WaitForEndOfFrame();
		// Same checks as OnClaimRewardClicked, but a claimable level starts the doubled
		// collection.
		if (_level != null && !_level.RewardClaimed && _level.IsAchieved) {
			StartCoroutine(CollectDoubleRoutine());   // 领取奖励双倍
		}
		else if (IsVideoQuest && _claimRewardButton.Interactable) { // 不是进度，是广告任务，且"领取奖励"按钮可点击
			if (GameStats.IsAvailable) {
				GameStats.InstanceAs<CIGGameStats>().RegisterVideoWatchedEvent();   //	注册视频观看次数 
			}
			_claimRewardButton.Interactable = false;
		}
	}
}
