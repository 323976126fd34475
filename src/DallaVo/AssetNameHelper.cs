using System;
using System.Collections.Generic;
using System.Linq;

namespace DallaVo
{
    // This is for comparing an a given asset name.
    // The string it is given should be in the format TYPE_XX_CATEGORY_XX_NAME
    // A set of criteria can be given to define what the given asset will conform to
    // For example: you can ask if the end of the asset name matches some given criteria.
    // - AnyOrder will, very simply, ask does every item in the criteria list match any item in the asset name
    //        - BackButton now matches MainMenu_BackButton
    //        - Equally MainMenu_BackButton matches BackButton
    //        - But MainMenu_BackButton does not match BackMenu
    // - MustMatchOrder will allow you to ensure that the order you give is matched
    //        - Order MenuBackground now matches Main_Store_MenuBackground
    //        - But not LoadingMenuBackground because it requires the itemsin the given order
    // - MustMatchOrderFromStart will ask that the given components match in order from the start of the asset name. It starts at position 0
    //        - Order Menu will match MenuBackground and MenuFadeBackground which are not considered a match for MustMatchOrder
    // - EndsWith will ask that the given criteria matches the end of the asset name. It starts at position -1 and works towards the front, expecting a 1-1 match
    //        - Order EndOfLife will match EndOfLife and PhotonicEndOfLife but not EndOfLifeTitle which is a 1-1 match as part of the model, but isnt the end
    //        - Order FadeBackground isnt going to match MenuFadeBackground_Legacy because it fails the backwards match due to Legacy existing
    // - Currently there is no "StartsWith-Reverse" comparison. The criteria needs to match from 0. Without knowing its not possible.
    public static class AssetNameHelper
    {
        public enum CompareRule
        {
            AnyOrder,
            MustMatchOrder,
            MustMatchOrderFromStart,
            MustNotMatchOrderFromStart,
            EndsWith,
            MustNotEndWith
        }

        [Serializable]
        public struct CompareInfo
        {
            public CompareRule compareRule;
            public string[] nameComponents;

            public CompareInfo(CompareRule initialCompareRule, params string[] initialNameComponents)
            {
                compareRule = initialCompareRule;
                nameComponents = initialNameComponents;
            }
        }

        #region Static Interface
        public static bool CompareAssetName(string assetName, params string[] nameComponents)
        {
            return CompareAssetName(assetName, CompareRule.AnyOrder, nameComponents);
        }

        public static bool CompareAssetName(string assetName, IEnumerable<CompareInfo> compareInfos)
        {
            foreach (var compareInfo in compareInfos)
                if (!CompareAssetName(assetName, compareInfo.compareRule, compareInfo.nameComponents))
                    return false;

            return true;
        }

        public static bool CompareAssetName(string assetName, CompareRule compareRule, params string[] nameComponents)
        {
            if (nameComponents.Length == 0)
            {
                throw new ArgumentException("There must be at least one name component");
            }

            var validNameComponents = Array.ConvertAll(nameComponents, item => item.ToLower());
            var validAssetNameComponents = assetName.ToLower().Split(new[] { '_' });

            var returnValue = false;
            switch (compareRule)
            {
                case CompareRule.AnyOrder:
                    if (validAssetNameComponents.Intersect(validNameComponents).Count() == nameComponents.Length) // Assume duplicates arent passed as it makes cleaning up the name spec easier
                        returnValue = true;

                    break;
                case CompareRule.MustMatchOrder:
                    var compareIndex = -1;
                    var searchItem = validNameComponents[0];

                    // Scan every item in the target string until we find one that matches the first item in the criteria and is followed by the rest of the criteria
                    for (int nameComponentIndex = 0; nameComponentIndex < validAssetNameComponents.Length; nameComponentIndex++)
                        if (validAssetNameComponents[nameComponentIndex] == searchItem && validAssetNameComponents.Skip(nameComponentIndex).Take(validNameComponents.Length).SequenceEqual(validNameComponents))
                            compareIndex = nameComponentIndex;

                    if (compareIndex > -1) // This asset begins with the first name component given, so lets compare the rest
                    {
                        if (validNameComponents.Length == 1)
                            returnValue = true;

                        for (int i = 1; i < validNameComponents.Length; i++)
                        {
                            var nameComponentIndex = i + compareIndex;
                            if (nameComponentIndex >= validAssetNameComponents.Length)
                                break;

                            if (validAssetNameComponents[nameComponentIndex] != validNameComponents[i])
                                break;

                            // We made it to the end of the loop, so this is a match
                            if (i == validNameComponents.Length - 1)
                                returnValue = true;
                        }
                    }

                    break;
                case CompareRule.MustMatchOrderFromStart:
                case CompareRule.MustNotMatchOrderFromStart:
                    returnValue = (compareRule == CompareRule.MustNotMatchOrderFromStart);

                    for (int i = 0; i < validNameComponents.Length; i++)
                    {
                        if (i >= validAssetNameComponents.Length)
                            break;

                        if (validAssetNameComponents[i] != validNameComponents[i])
                            break;

                        // We made it to the end of the loop, so this is a match
                        if (i == validNameComponents.Length - 1)
                            returnValue = !returnValue;
                    }

                    break;
                case CompareRule.EndsWith:
                case CompareRule.MustNotEndWith:
                    returnValue = (compareRule == CompareRule.MustNotEndWith);

                    for (int i = 0; i < validNameComponents.Length; i++)
                    {
                        var nameComponentIndex = (validNameComponents.Length - 1) - i;
                        var assetNameComponentIndex = (validAssetNameComponents.Length - 1) - i;

                        if (assetNameComponentIndex < 0)
                            break;

                        if (validAssetNameComponents[assetNameComponentIndex] != validNameComponents[nameComponentIndex])
                            break;

                        // We made it to the end of the loop, so this is a match
                        if (i == validNameComponents.Length - 1)
                            returnValue = !returnValue;
                    }

                    break;
            }

            return returnValue;
        }

        public static string SubstituteAssetName(string assetName, string fromComponent, string toComponent)
        {
            var lowerFromComponent = fromComponent.ToLower();
            var assetComponents = assetName.Split(new[] { '_' });
            var assetComponentsLength = assetComponents.Length;
            var fromComponents = lowerFromComponent.Split(new[] { '_' });
            var fromComponentsLength = fromComponents.Length;
            var newAssetComponents = new List<string>();

            for (var index = 0; index < assetComponentsLength; index++)
            {
                var isMatch = true;

                if (index + fromComponentsLength > assetComponentsLength)
                {
                    isMatch = false;
                }
                else
                {
                    // see if matching
                    for (var componentIndex = 0; componentIndex < fromComponentsLength; componentIndex++)
                    {
                        if (assetComponents[index + componentIndex].ToLower() != fromComponents[componentIndex])
                        {
                            isMatch = false;
                            break;
                        }
                    }
                }

                if (isMatch)
                {
                    newAssetComponents.Add(toComponent);
                    index += fromComponentsLength - 1;
                }
                else
                {
                    newAssetComponents.Add(assetComponents[index]);
                }
            }

            return string.Join("_", newAssetComponents.ToArray());
        }
        #endregion // Static Interface
    }
}
