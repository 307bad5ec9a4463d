// Stand-in for the publisher's cloud service. There is no cloud here, so the load is over at once
// with nothing loaded: a callback registered is called right away with false.
using System;

public static class LANRIDORCloud
{
    public static void RegisterOnFinishCallback(Action<bool> callback)
    {
        callback(false);
    }

    public static void UnregisterOnFinishCallback(Action<bool> callback)
    {
    }
}
