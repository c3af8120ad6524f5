/// <summary>
/// Player codes handed to a transition as its playerNumber; NO is no player.
/// </summary>
public enum PlayerData
{
    NO = -1
}
