// Stand-in for the analytics SDK: each event prints one line and goes nowhere.
using System;

public class LANRIDORFlurry
{
    public static readonly LANRIDORFlurry Instance = new LANRIDORFlurry();

    public void pSetEventStr(string name)
    {
        Console.WriteLine("Event: " + name);
    }

    public void pSetEventKeyVal(string name, string value)
    {
        Console.WriteLine("Event: " + name + " = " + value);
    }
}
