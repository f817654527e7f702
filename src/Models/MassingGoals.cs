/*
 * Keeps an ordered table of per-floor height and use goals, lowest floor first, and renders it as
 * text listing floors top down, with the last row marked as repeating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace UDTools.Models
{
    public class MassingGoals
    {
        public List<FloorGoals> FloorGoalsTable { get; set; }

        public MassingGoals(List<FloorGoals> floorGoals)
        {
            FloorGoalsTable = floorGoals;
        }

        /// <summary>
        /// The default table is a 15-high community facility floor under a 10-high multifamily
        /// floor.
        /// </summary>
        public MassingGoals()
        {
            FloorGoalsTable = new List<FloorGoals>() {
                new FloorGoals(15, ZoningUse.GenericCommunityFacility),
                new FloorGoals(10, ZoningUse.Multifamily)
            };
        }

        public void Clear()
        {
            FloorGoalsTable.Clear();
        }

        public bool IsEmpty()
        {
            if (FloorGoalsTable.Count > 0) return false;
            return true;
        }

        public override string ToString()
        {
            // join floors & reverse
            List<string> sList = new List<string>();
            for (int i = 0; i < FloorGoalsTable.Count; i++)
            {
                FloorGoals row = FloorGoalsTable[i];
                double ht = row.Height;
                ZoningUse u = row.Use;
                // Numbering is one-based and the height gets a foot mark, so the default first row
                // ends with 15'.
                string lvl = string.Format("Floor {0}: {1}, {2}, {3}'", i + 1, u.Group, u.Label, ht);
                sList.Add(lvl);
            }
            string repeat = string.Format("Floor {0} will repeat", FloorGoalsTable.Count);
            sList.Add(repeat);

            // Reversing puts the repeat line first and Floor 1 last, so higher floors print above
            // lower ones.
            sList.Reverse();
            return string.Join(System.Environment.NewLine, sList);
        }
    }
}
