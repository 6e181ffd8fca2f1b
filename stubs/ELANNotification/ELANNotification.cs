// Stand-in for the ELAN local notification plug-in (not the real plug-in): prints what is scheduled or cancelled.
using System;
using System.Globalization;
using UnityEngine;

public class ELANNotification
{
    public int ID;
    public string title, message;
    public bool useSound, useVibration;
    DateTime fireDate;

    public void setFireDate(DateTime date) { fireDate = date; }

    public void send()
    {
        Engine.output.WriteLine("Notification " + ID + " scheduled for " + fireDate.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + ": " + message);
    }

    public void cancel() { Engine.output.WriteLine("Notification " + ID + " cancelled"); }
}
