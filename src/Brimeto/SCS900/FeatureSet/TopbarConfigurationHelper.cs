/*
 * Maps each topbar item to a name and converts item lists to and from the comma-separated string
 * kept in settings. A single instance builds a dictionary from every enum value except invalid,
 * using the value's own name as both internal and display name. Writing joins internal names,
 * reading splits the string and finds each piece by a linear scan, and GetRemainingItems lists
 * registered items not yet chosen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;
using m = Brimeto.SCS900.Resources.Strings.Topbar.Messages;

namespace Brimeto.SCS900.FeatureSet
{
    public class TopbarConfigurationHelper
    {
        #region Topbar items
        public enum TopbarItems
        {
            /// <summary>
            /// Sentinel returned for unknown names; it is never put in the dictionary, so passing
            /// it to the name lookups throws.
            /// </summary>
            invalid = -1,
            X = 0,
            Y,
            Z,
            lat,
            lng,
            Height,
            cut1,
            cut2,
            HorizontalOffset,
            VerticalOffset,
            SlopeDistance,
            dsnElv1,
            dsnElv2,
            dsnDelta,
            thick,
            measuredSta,
            measuredOffset,
            GradeOffset,
            ahead,
            inward,
            refLineSta,
            refLineOffset,
            dualRoadFeatureSegCut,
            dualRoadFeatureSegDsnElv,
            designSta,
            DeltaX,
            DeltaY,
            DeltaZ,
            antennaHeight,
            lineOffsetH,
            lineOffsetV,
            surfaceOffset,
            secondSurfaceOffset,
            fxlText,
        }
        #endregion
        #region Singleton
        public static TopbarConfigurationHelper Instance { get { return instance; } }
        /// <summary>
        /// Created during type initialization, so the table is filled before any caller gets
        /// Instance.
        /// </summary>
        private static readonly TopbarConfigurationHelper instance = new TopbarConfigurationHelper();

        // The initialization table: each item is stored by its name and shown by it.
        private TopbarConfigurationHelper()
        {
            topbarItemsHelperDict = new Dictionary<TopbarItems, TopbarItemInfo>();
            foreach (TopbarItems item in Enum.GetValues(typeof(TopbarItems)))
            {
                // Skipping invalid keeps it out of RegisteredTopbarItems and makes it unreadable
                // from settings.
                if (item != TopbarItems.invalid)
                    topbarItemsHelperDict.Add(item, new TopbarItemInfo(item.ToString(), NLSmartString.FromFixedText(item.ToString())));
            }
        }
        #endregion
        #region Helper class, purely for initialization table
        /// <summary>
        /// Pairs the two names per item; as a struct it is copied out of the dictionary on each
        /// lookup.
        /// </summary>
        private struct TopbarItemInfo
        {
            public string InternalName;
            public NLSmartString DisplayName;
            public TopbarItemInfo(string internalName, NLSmartString display)
            {
                this.InternalName = internalName;
                this.DisplayName = display;
            }
        }
        #endregion
        #region private members
        Dictionary<TopbarConfigurationHelper.TopbarItems, TopbarItemInfo> topbarItemsHelperDict;
        #endregion

        public string TopbarToInternalName(TopbarItems item)
        {
            // Throws KeyNotFoundException for invalid or any value outside the enum.
            return topbarItemsHelperDict[item].InternalName;
        }
        public NLSmartString TopbarToDisplayName(TopbarItems item)
        {
            return topbarItemsHelperDict[item].DisplayName;
        }

        public TopbarItems[] RegisteredTopbarItems { 
            get 
            { 
                // Returns a new array on each call, in the dictionary's enumeration order.
                return topbarItemsHelperDict.Keys.ToArray(); 
            } 
        }

        /// <summary>
        /// Encode Topbar items list to string to be stored in config (comma separated list of internalNames)
        /// </summary>
        public string WriteTopbarSettings(TopbarItems[] items)
        {
            StringBuilder sb = new StringBuilder(20);

            for (int i = 0; i < items.Length; i++)
            {
                TopbarItems item = items[i];
                // Checking the builder length instead of i works because internal names come from
                // enum names and are never empty; for example [X, Z, cut1] gives "X,Z,cut1", and
                // an empty array gives an empty string.
                if (sb.Length > 0)
                {
                    // Add comma separator between items
                    sb.Append(',');
                }
                sb.Append(TopbarToInternalName(item));
            }
            return sb.ToString();
        }
        public string WriteTopbarSettings(List<TopbarItems> items)
        {
            return WriteTopbarSettings(items.ToArray());
        }

        /// <summary>
        /// Returns registered items absent from currentItems, tested with List.Contains, so the
        /// cost grows with both list sizes; a null list throws.
        /// </summary>
        public List<TopbarItems> GetRemainingItems(List<TopbarItems> currentItems)
        {
            List<TopbarItems> remainingItems = new List<TopbarItems>(10);

            TopbarItems[] values = this.RegisteredTopbarItems;
            for (int i = 0; i < values.Length; i++)
            {
                TopbarItems item = values[i];
                if (!currentItems.Contains(item))
                    remainingItems.Add(item);
            }
            return remainingItems;
        }

        /// <summary>
        /// Read Topbar configuration data from string setting.
        /// (comma separated list of internalNames to be converted back to TopbarItems enum types).
        /// Empty, invalid and duplicate entries are skipped.
        /// </summary>
        public List<TopbarItems> ReadTopbarSettings(StringParam settings)
        {
            List<TopbarItems> currentItems = new List<TopbarItems>(10);

            // Split keeps empty pieces, so "X,,Y" or a trailing comma yields empty strings that
            // the next check drops; spaces are not trimmed, so " Y" does not match.
            string[] strItemList = settings.StringValue.Split(new char[] { ',' });

            for (int i = 0; i < strItemList.Length; i++)
            {
                string strItem = strItemList[i];
                if (!String.IsNullOrEmpty(strItem))
                {
                    TopbarConfigurationHelper.TopbarItems item =
                        InternalNameToTopbarItem(strItem);

                    // For example "Z,foo,Z,X" reads as [Z, X]: foo maps to invalid and the second
                    // Z is already present.
                    if ((item != TopbarItems.invalid)  /* valid topbar item */
                        && (currentItems.IndexOf(item) == -1) /* no duplicate */)
                    {
                        // add it to items in use
                        currentItems.Add(item);
                    }
                }
            }
            return currentItems;
        }

        public TopbarItems InternalNameToTopbarItem(string strItem)
        {
            // String equality here is ordinal and case-sensitive, so "x" does not match X, and a
            // null argument matches nothing.
            foreach (KeyValuePair<TopbarItems, TopbarItemInfo> kvp in topbarItemsHelperDict)
            {
                if (kvp.Value.InternalName == strItem)
                    return kvp.Key;
            }
            // Also reached for the text "invalid", since that value has no dictionary entry.
            return TopbarItems.invalid;
        }
    }
}
