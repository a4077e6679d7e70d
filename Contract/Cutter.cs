using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;

/// <summary>
/// 分割器
/// </summary>
public class Cutter
{
    /// <summary>
    /// 按起止字符串截取
    ///</summary>
    /// <param name="strSource">html源码</param>
    /// <param name="strBegin">起始字符串</param>
    /// <param name="strEnd">结束字符串</param>
    /// <param name="intBegin">索引</param>
    /// <returns></returns>
    public static string CutString(string strSource, string strBegin, string strEnd, int intBegin = 0)
    {

        // Returns the text strictly between the markers, markers excluded: ("a<b>c</b>", "<b>",
        // "</b>") gives "c". A marker that is not found gives string.Empty.
        int endIndex;

        if (strBegin == string.Empty) //如果起始位置的字符串为空
        {
            if (strEnd == string.Empty) //如果结束字符串也为空
            {
                return strSource;
            }
            else
            {
                endIndex = strSource.IndexOf(strEnd, 0);
                if (endIndex > -1)
                {
                    return strSource.Substring(0, endIndex);
                }
                else
                {
                    return string.Empty;
                }
            }
        }
        else //如果起始字符串不为空
        {
                // intBegin is where the search for strBegin starts, not a position in the result.
                // The end marker is searched for only after the begin marker.
                intBegin = strSource.IndexOf(strBegin, intBegin);
            if (intBegin > -1) //判断起始字符串是否存在
            {
                if (strEnd == string.Empty)//如果结束字符串为空
                {
                    return strSource.Substring(intBegin + strBegin.Length);
                }
            else //如果结束字段不为空
            {
                endIndex = strSource.IndexOf(strEnd, intBegin + strBegin.Length);
                if (endIndex > intBegin)
                {
                    return strSource.Substring(intBegin + strBegin.Length, endIndex - intBegin - strBegin.Length);
                }
                else
                {
                    return string.Empty;
                }
            }
        }
            else //如果起始字符串不存在
            {
                return string.Empty;
            }

        }

    }

    /// <summary>
    /// 正则截取
    /// </summary>
    /// <param name="strSource"></param>
    /// <param name="pattern"></param>
    /// <returns></returns>
    public static string CutString(string strSource, string pattern)
    {
        var reg = new Regex(pattern, RegexOptions.IgnoreCase);
        var val = reg.Match(strSource);
        if (val.Success)
        {
            // Only capture group 1 is returned, so the pattern needs a capturing group; without
            // one the result is empty.
            return val.Groups[1].Value;
        }
        return string.Empty;
    }

    /// <summary>
    /// 截取正则各项的值
    /// </summary>
    /// <param name="strSource"></param>
    /// <param name="pattern"></param>
    /// <returns></returns>
    public static List<string> CutStrings(string strSource, string pattern)
    {
        // The regex is built and compiled again on every call.
        var reg = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled);
        var mch = reg.Matches(strSource);
        var items = new List<string>();
        foreach (Match item in mch)
        {
            items.Add(item.Groups[1].Value);
        }

        return items;
    }

    /// <summary>
    /// 截取html字符串包含的字符串
    /// </summary>
    /// <param name="strSource"></param>
    /// <param name="strRule"></param>
    /// <param name="strIdentifier"></param>
    /// <returns></returns>
    public static List<string[]> CutStrings(string strSource, string strRule, string strIdentifier)
    {

        // Any empty argument gives null rather than an empty list, so callers must check both.
        if (strIdentifier == string.Empty || strSource == string.Empty || strRule == string.Empty)
        {
            return null;
        }
        // The rule is split into markers at the identifier, and each pair of neighbouring markers
        // bounds one field. Example: rule "<td>(*)</td><td>(*)</td>" with identifier "(*)" gives
        // markers "<td>", "</td><td>", "</td>", so two fields per record.
        var strMarkers = strRule.Split(new string[] { strIdentifier }, StringSplitOptions.None);
        // A rule without the identifier has no field, so it gives null too.
        if (strMarkers.Length < 2)
        {
            return null;
        }
        var list = new List<string[]>();
        var lstStr = new List<string>();
        // Each pass cuts one record from strSource, the local copy; the caller's string is not
        // changed. The loop ends once a marker is missing, because cutString then empties the
        // source.
        do
        {
            for (var ruleIndex = 0; ruleIndex < strMarkers.Length - 1; ruleIndex++)
            {
                cutString(ref lstStr, ref strSource, strMarkers[ruleIndex], strMarkers[ruleIndex + 1]);
            }

            // A pass that found no fields adds no record. A partly matched pass still adds the
            // fields found so far.
            if (lstStr.Count != 0)
            {
                list.Add(lstStr.ToArray());
                lstStr.Clear();
            }
            // The source is kept from the last marker onward, so a rule that begins with the
            // identifier takes that marker as the begin marker of the next record.
            if (strMarkers[0] == string.Empty)
            {
                strMarkers[0] = strMarkers[strMarkers.Length - 1];
            }
        } while (strSource != string.Empty);
        return list;
    }

    /// <summary>
    /// 截取html包含的字符串
    /// </summary>
    /// <param name="lstStr"></param>
    /// <param name="strSource"></param>
    /// <param name="strBegin"></param>
    /// <param name="strEnd"></param>
    private static void cutString(ref List<string> lstStr, ref string strSource,
        string strBegin, string strEnd)
    {
        if (strSource == string.Empty)
        {
            return;
        }

        int endIndex;
        if (strBegin == string.Empty)
        {
            if (strEnd == string.Empty)
            {
                lstStr.Add(strSource);
                strSource = string.Empty;
            }
            else
            {
                endIndex = strSource.IndexOf(strEnd, 0);
                if (endIndex > -1)
                {
                    lstStr.Add(strSource.Substring(0, endIndex));
                    strSource = strSource.Substring(endIndex);
                }
                else
                {
                    strSource = string.Empty;
                }
            }
        }
        else
        {
            // IndexOf returns -1 when strBegin is missing, so intFieldBegin is then
            // strBegin.Length - 1. The test below is therefore true only when the marker is found.
            var intFieldBegin = strSource.IndexOf(strBegin, 0) + strBegin.Length;
            if (intFieldBegin > strBegin.Length - 1)
            {
                if (strEnd == string.Empty)
                {
                    lstStr.Add(strSource.Substring(intFieldBegin, strSource.Length - intFieldBegin));
                    strSource = string.Empty;
                }
                else
                {
                    endIndex = strSource.IndexOf(strEnd, intFieldBegin);
                    if (endIndex >= intFieldBegin)
                    {
                        lstStr.Add(strSource.Substring(intFieldBegin, endIndex - intFieldBegin));
                        // The source is kept from the end marker onward, not past it, so that
                        // marker can be the begin marker of the next field.
                        strSource = strSource.Substring(endIndex);
                    }
                    else
                    {
                        strSource = string.Empty;
                    }
                }
            }
            else
            {
                strSource = string.Empty;
            }
        }
    }

    /// <summary>
    /// 截取字段
    /// </summary>
    /// <param name="strSource"></param>
    /// <param name="pattern"></param>
    /// <returns></returns>
    public static string[] SplitString(string strSource, string pattern)
    {
        // The pattern is matched case-insensitively. Capture groups in it are also returned as
        // items, which is how Regex.Split works.
        return Regex.Split(strSource, pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled);
    }

    /// <summary>
    /// 字符串数组分割
    /// </summary>
    /// <param name="strSource"></param>
    /// <param name="strs"></param>
    /// <returns></returns>
    public static string[] SplitString(string strSource, params string[] strs)
    {
        // Empty items are dropped, including those between markers that sit next to each other.
        return strSource.Split(strs, StringSplitOptions.RemoveEmptyEntries);
    }
}
