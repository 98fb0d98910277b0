/*
 * Adds no members to Scenery; it only provides a distinct type.
 */
using LanvoRix;
using UnityEngine;

public class CIGScenery : Scenery {
}
