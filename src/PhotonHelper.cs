using UnityEngine;

public static class PhotonHelper
{
    /// <summary>
    /// Player and room properties can only be read while connected and in a room.
    /// </summary>
    public static bool CanInteractWithProperties()
    {
        if (PhotonNetwork.connected && PhotonNetwork.room != null)
        {
            return true;
        }

        Debug.LogWarning("Properties are only available while connected and in a room");
        return false;
    }
}
