/*
 * String helpers that split camel case into separate words and map a string character by character
 * through a delegate.
 */
using System;
using System.Text;

namespace DallaVo
{
    public static class StringExtensions
    {
        public static string ConvertCamelCaseToHumanReadable(this string currentString)
        {
            if (string.IsNullOrEmpty(currentString))
                return currentString;

            var stringBuilder = new StringBuilder(currentString.Length * 2);

            var currentCharacter = currentString[0];
            // Only the first character is upper-cased; every later character keeps its case.
            currentCharacter = Char.ToUpper(currentCharacter);
            stringBuilder.Append(currentCharacter);

            var currentCharacterIndex = 1;
            for (; currentCharacterIndex < currentString.Length; currentCharacterIndex++)
            {
                currentCharacter = currentString[currentCharacterIndex];

                // A space goes before every ASCII capital after the first character, so
                // "maxHealth" becomes "Max Health" and "loadUI" becomes "Load U I".
                if (currentCharacter >= 'A' && currentCharacter <= 'Z')
                    stringBuilder.Append(" ");

                stringBuilder.Append(currentCharacter);
            }

            return stringBuilder.ToString();
        }

        public static string Replace(this string input, Func<char, bool> function, char newChar)
        {
            // Characters for which the predicate is true become newChar; all others are kept.
            return input.Replace(oldChar => function(oldChar) ? newChar : oldChar);
        }

        public static string Replace(this string input, Func<char, char> function)
        {
            // For null or empty input the delegate is never called.
            if (string.IsNullOrEmpty(input))
                return input;

            var returnValue = string.Empty;

            // Builds the result by concatenation, creating one new string per character.
            foreach (var oldChar in input)
                returnValue += function(oldChar);

            return returnValue;
        }
    }
}
