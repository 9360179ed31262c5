/*
 * Screens text against a fixed list of offensive words, ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalroDex.Common.Models
{
    public static class ObscenityList
    {
        private static List<string> badWords = new List<string>()
        {
            "shit","fuck","cunt","piss","asshole","cock","nigger"
        };
        //return true if the string contains none of the bad words
        public static bool IsOk(string inString)
        {
            // The list is all lowercase, so lowercasing the input makes the match ignore case. A
            // null input throws here.
            string tempString = inString.ToLowerInvariant();
            bool isOk = true;
            foreach (string word in badWords)
            {
                // Contains is a substring test, so a listed word inside a longer word also fails
                // the check.
                if (tempString.Contains(word))
                {
                    isOk = false;
                    // The first match decides the result, so the loop stops there.
                    break;
                }
            }
            return isOk;
        }
    }
}
