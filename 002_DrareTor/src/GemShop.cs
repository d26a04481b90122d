/*
 * Panel type derived from CallablePanel that adds no members of its own.
 */
using UnityEngine.UI;
using UnityEngine;

public class GemShop : CallablePanel
{
    
}
