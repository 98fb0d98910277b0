// Stand-in for the Vungle SDK: the ad-finished arguments that VungleProvider names (no members are read).
using System;

public class AdFinishedEventArgs : EventArgs
{
}
