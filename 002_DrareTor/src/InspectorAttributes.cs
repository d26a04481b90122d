using UnityEngine;

// The game's inspector attributes. They only change how the editor shows a field, so outside the
// editor they carry nothing; the scene sets the fields they mark.

/// <summary>
/// Read-only while the game runs.
/// </summary>
public class ReadOnlyInPlayModeAttribute : PropertyAttribute
{
    public ReadOnlyInPlayModeAttribute() { }
}

public class ReadOnlyAttribute : PropertyAttribute
{
    public ReadOnlyAttribute() { }
}

/// <summary>
/// A string field chosen from the states of the Animator here, or of the Animator in the named
/// field.
/// </summary>
public class AnimatorStatesDropdownAttribute : PropertyAttribute
{
    public AnimatorStatesDropdownAttribute(int layer = 0) { }
    public AnimatorStatesDropdownAttribute(string animatorField, int layer = 0) { }
}

/// <summary>
/// A float field filled with the length of the state named in the given string field.
/// </summary>
public class AnimatorGetStateLengthAttribute : PropertyAttribute
{
    public AnimatorGetStateLengthAttribute(string stateField) { }
}

/// <summary>
/// A reference field filled with the component of its type on this object.
/// </summary>
public class GetComponentHereAttribute : PropertyAttribute
{
    public GetComponentHereAttribute(bool searchChildren = false, bool includeInactive = false) { }
}

/// <summary>
/// A string field chosen from the input axes.
/// </summary>
public class InputAxesListDropdownAttribute : PropertyAttribute
{
    public InputAxesListDropdownAttribute(bool allowEmpty) { }
}

/// <summary>
/// A text box above the field.
/// </summary>
public class DescriptionBoxAttribute : PropertyAttribute
{
    public DescriptionBoxAttribute(string description, int height = 32, int space = 8) { }
}

/// <summary>
/// Hidden unless the named field holds the given value.
/// </summary>
public class HideDifferentAttribute : PropertyAttribute
{
    public HideDifferentAttribute(string field, object value) { }
}
