// Stand-in for the NativeShare plugin (the device's share sheet): records and logs what it was given.
using System.Collections.Generic;
using UnityEngine;

public class NativeShare
{
    public static readonly List<string> Shared = new List<string>();
    string subject = "", text = "";

    public NativeShare SetSubject(string subject) { this.subject = subject; return this; }
    public NativeShare SetText(string text) { this.text = text; return this; }

    public void Share()
    {
        Shared.Add(subject + "\n" + text);
        Debug.Log("Share: " + subject + " | " + text);
    }
}
