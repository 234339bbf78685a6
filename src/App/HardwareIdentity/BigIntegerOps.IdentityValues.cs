/*
 * Reads machine-identifying text from WMI instances and caches each result in static fields of
 * BigIntegerOps, guarded by a per-value ready flag so later calls reuse the stored string. The
 * Query methods scan instances of one WMI class for the first non-empty value of a given property,
 * and the Get methods wrap loaders in the flag-and-cache pattern. GetRegistryDerivedValue and
 * BuildCompositeIdentifier join the cached machine key, secondary and tertiary values with the
 * same separator string. Failures inside the queries are swallowed and yield an empty or unchanged
 * value instead of an exception.
 */
using System.Management;
using System.Runtime.CompilerServices;
using StringTable;

namespace App.HardwareIdentity
{
  internal sealed partial class BigIntegerOps
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static string GetFirstWmiSerialValue()
    {
      // The flag is set after the try block even when the query throws, so a failed lookup is not
      // retried and the cached field keeps whatever it held before.
      if (!BigIntegerOps.boardSerialLoaded)
      {
        try
        {
          string str = string.Empty;
          string strQuery = StringLookup.GetString(1658);
          foreach (ManagementObject instance in new ManagementClass(strQuery).GetInstances())
          {
            // Once a match has filled str, the next iteration takes the else branch and stops the
            // scan, so only the first qualifying instance contributes.
            if (str == string.Empty)
            {
              try
              {
                // An instance qualifies only when property 1728 is present and true and property
                // 1750 is present; a non-bool value makes the cast throw, which the inner catch
                // turns into a skip of that instance.
                if (instance[StringLookup.GetString(1728)] != null && (bool) instance[StringLookup.GetString(1728)] && instance[StringLookup.GetString(1750)] != null)
                {
                  str = instance[StringLookup.GetString(1750)].ToString();
                  // Every occurrence of string 1774 is stripped. If that leaves the value empty,
                  // the scan continues with the next instance.
                  str = str.Replace(StringLookup.GetString(1774), "");
                }
              }
              catch
              {
              }
            }
            else
              break;
          }
          BigIntegerOps.cachedBoardSerial = str;
        }
        catch
        {
        }
        BigIntegerOps.boardSerialLoaded = true;
      }
      if ((string) BigIntegerOps.cachedBoardSerial == string.Empty)
        BigIntegerOps.cachedBoardSerial = "";
      return (string) BigIntegerOps.cachedBoardSerial;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static string GetWmiValueWithFallback()
    {
      if (!BigIntegerOps.cachedWmiValueWithFallbackReady)
      {
        try
        {
          // The value from QueryWmiValueAlternate is used first, and the instance scan below runs
          // only when that returns an empty string.
          string str = QueryWmiValueAlternate();
          if (str.Length == 0)
          {
            string strQuery = StringLookup.GetString(1658);
            foreach (ManagementObject instance in new ManagementClass(strQuery).GetInstances())
            {
              if (str == string.Empty)
              {
                try
                {
                  // This scan also requires the property 1750 text to be non-empty before taking
                  // it, then upper-cases it through ColorCodec and strips string 1774.
                  if (instance[StringLookup.GetString(1728)] != null && (bool) instance[StringLookup.GetString(1728)] && instance[StringLookup.GetString(1750)] != null && instance[StringLookup.GetString(1750)].ToString().Length > 0)
                  {
                    str = (string) ColorCodec.ToUpperText(instance[StringLookup.GetString(1750)].ToString());
                    str = str.Replace(StringLookup.GetString(1774), "");
                  }
                }
                catch
                {
                }
              }
              else
                break;
            }
          }
          BigIntegerOps.cachedWmiValueWithFallback = str;
        }
        catch
        {
        }
        BigIntegerOps.cachedWmiValueWithFallbackReady = true;
      }
      if ((string) BigIntegerOps.cachedWmiValueWithFallback == string.Empty)
        BigIntegerOps.cachedWmiValueWithFallback = "";
      return (string) BigIntegerOps.cachedWmiValueWithFallback;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static string GetRegistryDerivedValue()
    {
      if (!BigIntegerOps.cachedRegistryDerivedValueReady)
      {
        try
        {
          // Joins the machine key and secondary value with separator 1156. An exception from
          // either getter leaves the cached field unset, but the ready flag is still raised.
          BigIntegerOps.cachedRegistryDerivedValue = GetMachineKey() + StringLookup.GetString(1156) + GetSecondaryValue();
        }
        catch
        {
        }
        BigIntegerOps.cachedRegistryDerivedValueReady = true;
      }
      if ((string) BigIntegerOps.cachedRegistryDerivedValue == string.Empty)
        BigIntegerOps.cachedRegistryDerivedValue = "";
      return (string) BigIntegerOps.cachedRegistryDerivedValue;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static string BuildCompositeIdentifier()
    {
      if (!BigIntegerOps.cachedCompositeIdReady)
      {
        try
        {
          // Builds key, separator, secondary, separator, tertiary; for parts "A", "B", "C" the
          // result is "A", separator, "B", separator, "C".
          string[] strArray = new string[5];
          strArray[0] = GetMachineKey();
          strArray[1] = StringLookup.GetString(1156);
          strArray[2] = GetSecondaryValue();
          strArray[3] = StringLookup.GetString(1156);
          strArray[4] = GetTertiaryValue();
          BigIntegerOps.cachedCompositeId = string.Concat(strArray);
        }
        catch
        {
        }
        BigIntegerOps.cachedCompositeIdReady = true;
      }
      if ((string) BigIntegerOps.cachedCompositeId == string.Empty)
        BigIntegerOps.cachedCompositeId = "";
      return (string) BigIntegerOps.cachedCompositeId;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static string GetMachineKey()
    {
      if (!BigIntegerOps.cachedMachineKeyReady)
      {
        // No try here, so an exception from the loader reaches the caller and leaves the flag
        // unset, letting a later call try again.
        BigIntegerOps.cachedMachineKey = LoadFirstNonEmptyWmiValue();
        BigIntegerOps.cachedMachineKeyReady = true;
      }
      return (string) BigIntegerOps.cachedMachineKey;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static string QueryFirstNonEmptyWmiValue()
    {
      try
      {
        string str = string.Empty;
        string strQuery = StringLookup.GetString(1014);
        foreach (ManagementObject instance in new ManagementClass(strQuery).GetInstances())
        {
          try
          {
            // Instances whose property 1780 is missing or null are skipped without touching str.
            if (instance.Properties[StringLookup.GetString(1780)] != null && instance.Properties[StringLookup.GetString(1780)].Value != null)
            {
              if (str == string.Empty)
              {
                str = instance.Properties[StringLookup.GetString(1780)].Value.ToString();
                // A non-empty value ends the scan at once; an empty one resets str so the next
                // instance is still considered.
                if (str.Length != 0)
                  break;
                str = string.Empty;
              }
            }
          }
          catch
          {
          }
        }
        if (str == string.Empty)
          str = "";
        return str;
      }
      catch
      {
        // Failure to build or enumerate the WMI class yields an empty string rather than an
        // exception.
        return "";
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static string GetSecondaryValue()
    {
      if (!BigIntegerOps.cachedSecondaryValueReady)
      {
        BigIntegerOps.cachedSecondaryValue = LoadWmiValueFallback();
        BigIntegerOps.cachedSecondaryValueReady = true;
      }
      return (string) BigIntegerOps.cachedSecondaryValue;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static string QueryWmiValueFallback()
    {
      try
      {
        string str = string.Empty;
        string strQuery = StringLookup.GetString(1014);
        foreach (ManagementObject instance in new ManagementClass(strQuery).GetInstances())
        {
          try
          {
            // Unlike QueryFirstNonEmptyWmiValue, the empty check comes before the property lookup,
            // but the result is the same: the first instance with a non-empty property 930 wins.
            if (str == string.Empty)
            {
              if (instance.Properties[StringLookup.GetString(930)] != null && instance.Properties[StringLookup.GetString(930)].Value != null)
              {
                str = instance.Properties[StringLookup.GetString(930)].Value.ToString();
                if (str.Length != 0)
                  break;
                str = string.Empty;
              }
            }
          }
          catch
          {
          }
        }
        if (str == string.Empty)
          str = "";
        return str;
      }
      catch
      {
        return "";
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static string GetTertiaryValue()
    {
      if (!BigIntegerOps.cachedTertiaryValueReady)
      {
        // Cached the same way as GetMachineKey, so BuildCompositeIdentifier and any other caller
        // share one loaded tertiary value.
        BigIntegerOps.cachedTertiaryValue = LoadWmiValueAlternate();
        BigIntegerOps.cachedTertiaryValueReady = true;
      }
      return (string) BigIntegerOps.cachedTertiaryValue;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static string QueryWmiValueAlternate()
    {
      try
      {
        string str = string.Empty;
        string strQuery = StringLookup.GetString(1014);
        foreach (ManagementObject instance in new ManagementClass(strQuery).GetInstances())
        {
          try
          {
            if (str == string.Empty)
            {
              if (instance.Properties[StringLookup.GetString(1474)] != null && instance.Properties[StringLookup.GetString(1474)].Value != null)
              {
                str = instance.Properties[StringLookup.GetString(1474)].Value.ToString();
                // Stops at the first non-empty property 1474 value; for instances with empty,
                // empty, then "X", the scan returns "X".
                if (str.Length != 0)
                  break;
                str = string.Empty;
              }
            }
          }
          catch
          {
          }
        }
        if (str == string.Empty)
          str = "";
        return str;
      }
      catch
      {
        return "";
      }
    }
  }
}
