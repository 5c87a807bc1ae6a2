/*
 * String checks for login input: an email format test plus extension methods for nickname length
 * and allowed characters.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;
public static class RegexUtilities
{
    public static bool IsValidEmail(string email) //이메일 유효성 체크 함수
    {
        // Case-insensitive: dot-separated runs of allowed symbols, '@', then dot-ended labels and
        // a final label; labels cannot start or end with a hyphen.
        bool isvalid = Regex.IsMatch(email, @"^[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?$", RegexOptions.IgnoreCase);
        return isvalid ;
    }

    public static bool IsAround(this string str, int min, int max)
    {
        if (str.Length >= min && str.Length <= max) return true;
        return false;
    }
    public static bool HasNoSpecial(this string str)
    {
        // Any character outside the allowed ranges is deleted; a changed string means one was
        // present.
        string newString = Regex.Replace(str, @"[^a-zA-Z\s\d\u3131-\u318E\uAC00-\uD7A3]", string.Empty, RegexOptions.Singleline);
        if (!str.Equals(newString))
            return false;
        return true;
    }
}
