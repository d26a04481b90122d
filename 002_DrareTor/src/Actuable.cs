/// <summary>
/// Something the player can use with the attack button while it is the player's Activator (a door,
/// a switch or an elevator).
/// </summary>
public interface Actuable
{
    void Actuate();
}
