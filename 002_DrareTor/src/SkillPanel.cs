using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Interface para o SkillChanger
/// </summary>
public class SkillPanel : CallablePanel {
}
