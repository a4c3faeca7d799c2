using UnityEngine;

/// <summary>Whether the device can reach the network right now.</summary>
public static class CheckInternetConnection
{
    public static bool CheckConnectionNow()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }
}
