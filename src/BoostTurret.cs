/*
 * Adds nothing of its own and takes all its behaviour from BoostBase.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TDCore;

public class BoostTurret : BoostBase
{
    
}
