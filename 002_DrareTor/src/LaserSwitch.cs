/*
 * Target for Laser beams. call passes each CallFunction in CallWhenLaserCollide to CallAll with
 * false, and test only prints a message.
 */
using UnityEngine;

public class LaserSwitch : MonoBehaviour
{
    public CallFunction[] CallWhenLaserCollide;

    public void call()
    {
        CallFunction.CallAll(CallWhenLaserCollide, false);
    }
    public void test()
    {
        print("Deu certo");
    }
}
