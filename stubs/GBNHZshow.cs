// Stand-in for the ad SDK: Show prints one line, and shows and grants nothing.
using System;

public class GBNHZshow
{
    public static readonly GBNHZshow Instance = new GBNHZshow();

    public void Show(string placement)
    {
        Console.WriteLine("Ad: " + placement);
    }
}
