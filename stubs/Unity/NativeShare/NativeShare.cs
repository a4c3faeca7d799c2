// Stand-in for the NativeShare plug-in: no share sheet here, the shared text is printed.
using System;

public class NativeShare
{
    string text;
    public NativeShare SetText(string value) { text = value; return this; }
    public void Share() => Console.WriteLine("Share " + text);
}
