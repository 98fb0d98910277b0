namespace CIGEnums
{
    /// <summary>
    /// Steps of the in-game tutorial, saved as int. CIGTutorialManager restores only 0..6 and
    /// reports Road as step 3; BuildCommunity is the later-added step 7, so a save taken during it
    /// reloads as Welcome and the step checks move straight back to it.
    /// </summary>
    public enum CIGTutorialState
    {
        Initial = 0,
        Welcome = 1,
        BuildHouse = 2,
        Road = 3,
        BuildCommercial = 4,
        Success = 5,
        Finished = 6,
        BuildCommunity = 7
    }
}
