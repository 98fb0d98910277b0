/*
 * Serializable data for one level: its XP value and its currency reward.
 */
using UnityEngine;
using System;
using LanvoRix;

[Serializable]
public class LevelDefinition
{
	public int XP;
	public Currencies Reward;
}
