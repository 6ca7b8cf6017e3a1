/*
 * Sends debug, stub-marker and exception messages to Unity's console. Each method is gated on
 * IApplication.LogEnable, so nothing is printed while that switch is off.
 */
using System;
using UnityEngine;

namespace Java
{
  internal static class Log
  {
    /// <summary>
    /// Joins the local Hour, Minute and Millisecond values with colons and ends with a tab.
    /// ToString adds no zero padding, so hour 9 and minute 5 begin the prefix as 9:5.
    /// </summary>
    private static string getLogTime()
    {
      System.TimeZone nowZone = System.TimeZone.CurrentTimeZone;
      DateTime nowDT = nowZone.ToLocalTime(System.DateTime.Now);
      string hour = "00";
      string min = "00";
      string sec = "00";
      hour = nowDT.Hour.ToString();
      min = nowDT.Minute.ToString();
      sec = nowDT.Millisecond.ToString();
      return hour + ":" + min + ":" + sec + "\t";
    }

    public static void debugOnce(string str)
    {
      if (IApplication.LogEnable())
      {
        Debug.Log(str);
      }
    }

    public static void debug(string str)
    {
      if (IApplication.LogEnable())
      {
        Debug.Log(str);
      }
    }

    public static void debug(int no)
    {
      if (IApplication.LogEnable())
      {
        Debug.Log(no.ToString());
      }
    }

    /// <summary>
    /// Puts a fixed marker and a tab before the given name; IApplication's stubs pass their class
    /// name here.
    /// </summary>
    public static void incompletion(string str)
    {
      if (IApplication.LogEnable())
      {
        Debug.Log("実装待ち" + "\t" + str);
      }
    }

    public static void dummy(string str)
    {
      if (IApplication.LogEnable())
      {
        Debug.Log("ダミーメソッド" + "\t" + str);
      }
    }

    public static void exception(Exception e)
    {
      if (IApplication.LogEnable())
      {
        Debug.LogError(e.ToString());
      }
    }

    public static void exceptionSafe(Exception e)
    {
      if (IApplication.LogEnable())
      {
      }
    }
  }
}
