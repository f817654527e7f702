/*
 * Works out zoning limits for a district code: floor area ratios, lot coverage, base and building
 * height caps, open space ratios, slope and setback. Lookup first searches the plugin's
 * ZoneRulesTable for a user-defined entry with the same ID and returns it unchanged. Otherwise
 * Lookup stores the code in ZoneDist, sets Tower, runs RunScript and copies a subset of the
 * computed properties into a new ZoningRules. RunScript runs several table stages in turn
 * (residential district, commercial height, slope and setback, commercial FAR, manufacturing FAR
 * and envelope), each writing into the instance's properties. Only the four FAR values are reset
 * at the start, so an output that a district does not assign keeps whatever an earlier call on the
 * same instance left there.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;



namespace UDTools.Models
{
    /// <summary>
    /// Holds the option flags that RunScript reads together with the outputs it writes, so one
    /// instance acts as both the input and the result of a calculation.
    /// </summary>
    public class ZoningCalculator
    {
        /// <summary>
        /// District code matched by exact, case-sensitive string equality; a code that appears in
        /// no list leaves the FARs at 0, sets SD and still gets slope and setback.
        /// </summary>
        public string ZoneDist { get; set; }
        /// <summary>
        /// When true, every residential branch sets LotCoverage to 1.0 instead of the district's
        /// fraction.
        /// </summary>
        public bool LotType { get; set; }
        /// <summary>
        /// Selects between paired values in R6 lot coverage and FAR, in the R9A, R9X, R10A, R9 and
        /// R10 height tables, and in every slope and setback assignment.
        /// </summary>
        public bool StreetType { get; set; }
        /// <summary>
        /// Chooses between paired residential FAR and height values in most residential branches;
        /// in some districts, such as R8B, both choices give the same numbers.
        /// </summary>
        public bool MIH { get; set; }
        /// <summary>
        /// Selects the alternative height caps, e.g. R6A without MIH goes from 60/70 to 65/75 for
        /// BaseHeightMax/BuildingHeightMax.
        /// </summary>
        public bool QGF { get; set; }
        /// <summary>
        /// Compared with "QH", "TowerOnABase" and "HeightFactor" only in the R6, R7 group, R8, R9
        /// and R10 branches; any other value leaves those branches' FAR and heights unset.
        /// </summary>
        public string Tower { get; set; }
        /// <summary>
        /// Read only in the manufacturing stage, where it replaces ManFAR for M1 districts, e.g.
        /// M1-2 goes from 2 to 4.8.
        /// </summary>
        public bool CF { get; set; }
        /// <summary>
        /// Chooses the second slope/setback pair: with it, StreetType false gives 3.7/15 and true
        /// gives 7.6/10, instead of 2.7/20 and 5.6/15.
        /// </summary>
        public bool SkyExPlType { get; set; }

        /// <summary>
        /// Copied to ZoningRules.Note; it is not cleared, so R8, and R9 or R10 with a non-QH tower,
        /// keep the text from the previous call.
        /// </summary>
        public string ReadMe { get; set; }
        /// <summary>
        /// Set by residential branches only; reset to 0 at the start of RunScript, so commercial
        /// and manufacturing codes return 0.
        /// </summary>
        public double ResidentialFAR { get; set; }

        /// <summary>
        /// Set only by residential branches, and in R6 to R10 only under the QH tower option;
        /// otherwise it stays at the reset value 0.
        /// </summary>
        public double CommunityFAR { get; set; }

        /// <summary>
        /// Filled by the commercial FAR stage from independent list checks near the end of
        /// RunScript.
        /// </summary>
        public double ComFAR { get; set; }

        /// <summary>
        /// Filled by the manufacturing list checks and possibly replaced when CF is true.
        /// </summary>
        public double ManFAR { get; set; }

        /// <summary>
        /// Fraction of the lot, assigned only by residential branches (0.6 to 1.0); commercial and
        /// manufacturing codes keep the previous value.
        /// </summary>
        public double LotCoverage { get; set; }

        /// <summary>
        /// Usually 30, 40, 55 or 60, raised to 105 or 125 in some R9X, R10A and R10 combinations.
        /// </summary>
        public double BaseHeightMin { get; set; }

        /// <summary>
        /// Residential branches set it first; the commercial stage and the manufacturing envelope
        /// stage can overwrite it for their own codes.
        /// </summary>
        public double BaseHeightMax { get; set; }

        /// <summary>
        /// Set only for M districts when SkyExPlType is false (2, 4 or 6); Lookup does not copy it.
        /// </summary>
        public double BaseFloorMax { get; set; }

        /// <summary>
        /// Not assigned by commercial or manufacturing codes, nor by the R9 and R10 TowerOnABase
        /// and HeightFactor options.
        /// </summary>
        public double BuildingHeightMax { get; set; }

        /// <summary>
        /// Set only in HeightFactor branches (R6, R7 group, R8, R9) and never copied to
        /// ZoningRules.
        /// </summary>
        public double OpenSpaceRatioMin { get; set; }

        public double OpenSpaceRatioMax { get; set; }

        /// <summary>
        /// Set to 60 or 85 only in HeightFactor branches; not copied by Lookup.
        /// </summary>
        public double SkyExposurePlane { get; set; }
        /// <summary>
        /// Final value comes from the slope and setback stage near the end of RunScript, which
        /// replaces any HeightFactor value set earlier.
        /// </summary>
        public double Slope { get; set; }
        /// <summary>
        /// Always assigned near the end of RunScript from StreetType and SkyExPlType: 20, 15 or 10.
        /// </summary>
        public double Setback { get; set; }
        /// <summary>
        /// Set true for any code that is in none of the commercial height lists, including all
        /// residential and manufacturing codes.
        /// </summary>
        public bool SD { get; set; }
        /// <summary>
        /// True only for the commercial list that also caps BaseHeightMax at 85.
        /// </summary>
        public bool ComTower { get; set; }

        /// <summary>
        /// Returns the matching override entry when one exists; otherwise it runs the built-in
        /// tables for the district and maps the results into a new ZoningRules.
        /// </summary>
        public ZoningRules Lookup(string districtID)
        {
            // Discarded on the override path, where the table entry itself is returned instead.
            ZoningRules result = new ZoningRules();

            // Check if the specified district exists in the custom zoning rules table.
            // If found, return the corresponding zoning rules.
            UDToolsPlugin plugin = UDToolsPlugin.Instance;
            // Any followed by FirstOrDefault scans the table twice; when several entries share the
            // ID, the first one in table order is returned.
            if (plugin.ZoneRulesTable.Any(s => s.ID == districtID))
            {
                // The return that follows skips RunScript entirely, so this instance's properties
                // are not updated for overrides.
                Rhino.RhinoApp.WriteLine("Using defined override for Zone {0}", districtID);
                result = plugin.ZoneRulesTable.FirstOrDefault(z => z.ID == districtID);
                return result;
            }

            Rhino.RhinoApp.WriteLine("Using built-in definitions for Zone {0}", districtID);
            // The chained assignment gives ZoneDist and result.ID the same code before RunScript
            // reads ZoneDist.
            ZoneDist = result.ID = districtID;
            // With Tower forced to "QH" here, the TowerOnABase and HeightFactor branches run only
            // when RunScript is called directly with another Tower value.
            Tower = "QH";

            // Run the script to set the properties
            this.RunScript();

            // Now fill in the ZoningRules fields
            // Note: Only map the fields which exist in both ZoningRules and here
            result.ResidentialFAR = (float)this.ResidentialFAR;
            result.CommunityFacilityFAR = (float)this.CommunityFAR;
            result.CommercialFAR = (float)this.ComFAR;
            result.ManufacturingFAR = (float)this.ManFAR;
            result.BaseHeightMin = (float)this.BaseHeightMin;
            result.BaseHeightMax = (float)this.BaseHeightMax;
            result.BldgHeightMax = (float)this.BuildingHeightMax;
            result.LotCoverageMax = (float)this.LotCoverage;
            // ReadMe may still hold a previous district's text when this district does not assign
            // it.
            result.Note = this.ReadMe;

            return result;
        }

        /// <summary>
        /// Runs the stages in a fixed order, with later stages overwriting earlier ones: the
        /// residential district chain, the commercial height and flag chain, the slope/setback
        /// table, commercial FAR, manufacturing FAR, then the manufacturing envelope.
        /// </summary>
        public void RunScript()
        {
            // set FAR
            ResidentialFAR = 0.0;
            CommunityFAR = 0.0;
            ComFAR = 0.0;
            ManFAR = 0.0;

            // The residential else-if chain runs at most one branch; codes such as "C6-4" or
            // "M1-1" fall through it untouched.
            if (ZoneDist == "R6A")
            {
                // E.g. LotType false, MIH true, QGF false gives LotCoverage 0.65, ResidentialFAR
                // 3.6, CommunityFAR 3, BaseHeightMin 40, BaseHeightMax 65, BuildingHeightMax 80.
                if (LotType)
                {
                    LotCoverage = 1f;
                }
                else
                {
                    LotCoverage = 0.65;
                }

                // The two MIH checks are exhaustive for a bool, so exactly one FAR is assigned.
                if (MIH == false)
                {
                    ResidentialFAR = 3;
                }

                if (MIH == true)
                {
                    ResidentialFAR = 3.6;
                }

                CommunityFAR = 3;
                BaseHeightMin = 40;
                // The inner MIH check overrides the outer pair, so MIH false gives 60/70 and MIH
                // true gives 65/80.
                if (QGF == false)
                {
                    BaseHeightMax = 60;
                    BuildingHeightMax = 70;
                    if (MIH == true)
                    {
                        BaseHeightMax = 65;
                        BuildingHeightMax = 80;
                    }
                }

                // With QGF true, MIH raises only BuildingHeightMax (75 to 85); BaseHeightMax stays
                // 65.
                if (QGF == true)
                {
                    BaseHeightMax = 65;
                    BuildingHeightMax = 75;
                    if (MIH == true)
                    {
                        BaseHeightMax = 65;
                        BuildingHeightMax = 85;
                    }
  
                }
                // ReadMe records that Tower has no effect in contextual districts; this branch
                // never reads it.
                ReadMe = "Contextual District. Tower option not applicable";
            }

            else if (ZoneDist == "R6B")
            {
                // R6B: the nested MIH values equal the outer ones, so heights depend only on QGF:
                // 40/50, or 45/55 with QGF.
                if (LotType)
                {
                    LotCoverage = 1f;
                }
                else
                {
                    LotCoverage = 0.6;
                }

                if (MIH == false)
                {
                    ResidentialFAR = 2.0;
                }

                if (MIH == true)
                {
                    ResidentialFAR = 2.2;
                }

                CommunityFAR = 2;
                BaseHeightMin = 30;
                if (QGF == false)
                {
                    BaseHeightMax = 40;
                    BuildingHeightMax = 50;
                    if (MIH == true)
                    {
                        BaseHeightMax = 40;
                        BuildingHeightMax = 50;
                    }
                }

                if (QGF == true)
                {
                    BaseHeightMax = 45;
                    BuildingHeightMax = 55;
                    if (MIH == true)
                    {
                        BaseHeightMax = 45;
                        BuildingHeightMax = 55;
                    }

                }
                ReadMe = "Contextual District. Tower option not applicable";
            }

            else if (ZoneDist == "R7A")
            {

                // R7A: e.g. QGF true and MIH true gives BaseHeightMax 75 and BuildingHeightMax 95,
                // with ResidentialFAR 4.6.
                if (LotType == true)
                {
                    LotCoverage = 1f;
                }
                else
                {
                    LotCoverage = 0.65;
                }

                if (MIH == false)
                {
                    ResidentialFAR = 4;
                }

                if (MIH == true)
                {
                    ResidentialFAR = 4.6;
                }
                CommunityFAR = 4;
                BaseHeightMin = 40;
                
                if (QGF == false)
                {
                    BaseHeightMax = 65;
                    BuildingHeightMax = 80;
                    if (MIH == true)
                    {
                        BaseHeightMax = 75;
                        BuildingHeightMax = 90;
                    }
                }

                if (QGF == true)
                {
                    BaseHeightMax = 75;
                    BuildingHeightMax = 85;
                    if (MIH == true)
                    {
                        BaseHeightMax = 75;
                        BuildingHeightMax = 95;
                    }

                }
                ReadMe = "Contextual District. Tower option not applicable";

            }


            else if (ZoneDist == "R7B")
            {

                if (LotType == true)
                {
                    LotCoverage = 1f;
                }
                else
                {
                    LotCoverage = 0.65;
                }

                // R7B ignores MIH: FAR is fixed at 3, and both QGF cases give 65/75 heights.
                ResidentialFAR = 3;

                CommunityFAR = 3;
                BaseHeightMin = 40;
                if (QGF == false)
                {
                    BaseHeightMax = 65;
                    BuildingHeightMax = 75;
                }

                if (QGF == true)
                {
                    BaseHeightMax = 65;
                    BuildingHeightMax = 75;
                }
                ReadMe = "MIH/VIH not applicable.\r\nContextual District. Tower option not applicable";
            }


            else if (ZoneDist == "R7D")
            {
                if (LotType == true)
                {
                    LotCoverage = 1f;
                }
                else
                {
                    LotCoverage = 0.65;
                }

                // R7D: MIH moves FAR from 4.2 to 5.6 and raises heights by 10, e.g. QGF false
                // gives 85/100 or 95/110.
                if (MIH == false)
                {
                    ResidentialFAR = 4.2;
                }

                if (MIH == true)
                {
                    ResidentialFAR = 5.6;
                }

                CommunityFAR = 4.2;
                BaseHeightMin = 60;
                if (QGF == false)
                {
                    BaseHeightMax = 85;
                    BuildingHeightMax = 100;
                    if (MIH == true)
                    {
                        BaseHeightMax = 95;
                        BuildingHeightMax = 110;
                    }
                }

                if (QGF == true)
                {
                    BaseHeightMax = 85;
                    BuildingHeightMax = 105;
                    if (MIH == true)
                    {
                        BaseHeightMax = 95;
                        BuildingHeightMax = 115;
                    }

                }
                ReadMe = "Contextual District. Tower option not applicable";
            }


            else if (ZoneDist == "R7X")
            {
                // R7X: coverage 0.7 off the LotType case; MIH true and QGF false gives FAR 6 with
                // heights 105/140.
                if (LotType == true)
                {
                    LotCoverage = 1f;
                }
                else
                {
                    LotCoverage = 0.7;
                }

                if (MIH == false)
                {
                    ResidentialFAR = 5;
                }

                if (MIH == true)
                {
                    ResidentialFAR = 6;
                }

                CommunityFAR = 5;
                BaseHeightMin = 60;
                if (QGF == false)
                {
                    BaseHeightMax = 85;
                    BuildingHeightMax = 120;
                    if (MIH == true)
                    {
                        BaseHeightMax = 105;
                        BuildingHeightMax = 140;
                    }
                }

                if (QGF == true)
                {
                    BaseHeightMax = 95;
                    BuildingHeightMax = 125;
                    if (MIH == true)
                    {
                        BaseHeightMax = 105;
                        BuildingHeightMax = 145;
                    }

                }

                

                // The heights here are the MIH values; the text tells the user which values to
                // enter for the other option.
                ReadMe =
                    "Contextual District. Tower option not applicable.\r\n " +
                "For R7X, FAR, Base height and building height has different number for MIH and VIH, the number using here is only for MIH.\r\n " +
                "If you need VIH, change ResidentialFAR to 5.00, BaseHeightMax to 85(95), and BuildingHeightMax to 120(125)";

            }




            else if (ZoneDist == "R8A")
            {
                // R8A uses the same height table as R7X but higher FARs (6.02 or 7.2) and
                // CommunityFAR 6.5.
                if (LotType == true)
                {
                    LotCoverage = 1f;
                }
                else
                {
                    LotCoverage = 0.7;
                }

                if (MIH == false)
                {
                    ResidentialFAR = 6.02;
                }

                if (MIH == true)
                {
                    ResidentialFAR = 7.2;
                }
                CommunityFAR = 6.5;
                BaseHeightMin = 60;
                if (QGF == false)
                {
                    BaseHeightMax = 85;
                    BuildingHeightMax = 120;
                    if (MIH == true)
                    {
                        BaseHeightMax = 105;
                        BuildingHeightMax = 140;
                    }
                }

                if (QGF == true)
                {
                    BaseHeightMax = 95;
                    BuildingHeightMax = 125;
                    if (MIH == true)
                    {
                        BaseHeightMax = 105;
                        BuildingHeightMax = 145;
                    }

                }
                ReadMe = "Contextual District. Tower option not applicable";
            }


            else if (ZoneDist == "R8B")
            {
                if (LotType == true)
                {
                    LotCoverage = 1f;
                }
                else
                {
                    LotCoverage = 0.7;
                }


                // Both MIH branches assign 4, and every QGF/MIH combination gives 65/75, so only
                // LotType changes R8B's results.
                if (MIH == false)
                {
                    ResidentialFAR = 4;
                }

                if (MIH == true)
                {
                    ResidentialFAR = 4;
                }
                CommunityFAR = 4;
                BaseHeightMin = 55;
                if (QGF == false)
                {
                    BaseHeightMax = 65;
                    BuildingHeightMax = 75;
                    if (MIH == true)
                    {
                        BaseHeightMax = 65;
                        BuildingHeightMax = 75;
                    }
                }

                if (QGF == true)
                {
                    BaseHeightMax = 65;
                    BuildingHeightMax = 75;
                    if (MIH == true)
                    {
                        BaseHeightMax = 65;
                        BuildingHeightMax = 75;
                    }

                }
                ReadMe = "MIH/VIH not applicable " +
                    "\r\nContextual District. Tower option not applicable";
            }


            else if (ZoneDist == "R8X")
            {
                // R8X: e.g. MIH false and QGF true gives BaseHeightMax 95 and BuildingHeightMax
                // 155.
                if (LotType == true)
                {
                    LotCoverage = 1f;
                }
                else
                {
                    LotCoverage = 0.7;
                }

                if (MIH == false)
                {
                    ResidentialFAR = 6.02;
                }

                if (MIH == true)
                {
                    ResidentialFAR = 7.2;
                }


                CommunityFAR = 6;
                BaseHeightMin = 60;
                if (QGF == false)
                {
                    BaseHeightMax = 85;
                    BuildingHeightMax = 150;
                    if (MIH == true)
                    {
                        BaseHeightMax = 105;
                        BuildingHeightMax = 170;
                    }
                }

                if (QGF == true)
                {
                    BaseHeightMax = 95;
                    BuildingHeightMax = 155;
                    if (MIH == true)
                    {
                        BaseHeightMax = 105;
                        BuildingHeightMax = 175;
                    }

                }
                ReadMe = "Contextual District. Tower option not applicable";
            }


            else if (ZoneDist == "R9A")
            {
                // R9A heights depend on QGF, MIH and StreetType; BaseHeightMin stays 60 in every
                // combination.
                if (LotType == true)
                {
                    LotCoverage = 1f;
                }
                else
                {
                    LotCoverage = 0.7;
                }

                if (MIH == false)
                {
                    ResidentialFAR = 7.52;
                }

                if (MIH == true)
                {
                    ResidentialFAR = 8.5;
                }


                CommunityFAR = 7.5;
                BaseHeightMin = 60;
                if (QGF == false)
                {
                    // The four conditions cover every MIH/StreetType pair exactly once, e.g. MIH
                    // false with StreetType false gives 95/135.
                    if (MIH == false && StreetType == true)
                    {
                        BaseHeightMax = 105;
                        BuildingHeightMax = 145;
                    }

                    if (MIH == false && StreetType == false)
                    {
                        BaseHeightMax = 95;
                        BuildingHeightMax = 135;
                    }

                    if (MIH == true && StreetType == true)
                    {
                        BaseHeightMax = 125;
                        BuildingHeightMax = 170;
                    }

                    if (MIH == true && StreetType == false)
                    {
                        BaseHeightMax = 125;
                        BuildingHeightMax = 160;
                    }
                }

                // With QGF, e.g. MIH true and StreetType false gives 125/165; the non-MIH values
                // match the QGF false case.
                if (QGF == true)
                {
                    if (MIH == false && StreetType == true)
                    {
                        BaseHeightMax = 105;
                        BuildingHeightMax = 145;
                    }

                    if (MIH == false && StreetType == false)
                    {
                        BaseHeightMax = 95;
                        BuildingHeightMax = 135;
                    }

                    if (MIH == true && StreetType == true)
                    {
                        BaseHeightMax = 125;
                        BuildingHeightMax = 175;
                    }

                    if (MIH == true && StreetType == false)
                    {
                        BaseHeightMax = 125;
                        BuildingHeightMax = 165;
                    }

                }
                ReadMe = "Street Type affects the numbers. " +
                "\r\nContextual District. Tower option not applicable";
            }

            else if (ZoneDist == "R9D")
            {
                // R9D heights are fixed at 60/85/100 whatever QGF and StreetType are; only LotType
                // and MIH change the results.
                if (LotType == true)
                {
                    LotCoverage = 1f;
                }
                else
                {
                    LotCoverage = 0.7;
                }

                if (MIH == false)
                {
                    ResidentialFAR = 9;
                }

                if (MIH == true)
                {
                    ResidentialFAR = 10;
                }

                CommunityFAR = 9;
                BaseHeightMin = 60;
                BaseHeightMax = 85;
                BuildingHeightMax = 100;
                // ReadMe carries limits for a case the code does not compute; the numbers assigned
                // above are unchanged.
                ReadMe = "No limit of Building Height for R9D." +
                    "If facing elevated rail, BaseHeightMin=15, BaseHeightMax=25.";
            }

            else if (ZoneDist == "R9X")
            {
                // R9X: MIH true gives FAR 9.7; CommunityFAR stays 9.
                if (LotType == true)
                {
                    LotCoverage = 1f;
                }
                else
                {
                    LotCoverage = 0.7;
                }

                if (MIH == false)
                {
                    ResidentialFAR = 9;
                }

                if (MIH == true)
                {
                    ResidentialFAR = 9.7;
                }


                CommunityFAR = 9;
                BaseHeightMin = 60;
                if (QGF == false)
                {
                    // With StreetType true, BaseHeightMin rises from 60 to 105, e.g. MIH false
                    // gives 105/120/170; with StreetType false it stays 60.
                    if (MIH == false && StreetType == true)
                    {
                        BaseHeightMin = 105;
                        BaseHeightMax = 120;
                        BuildingHeightMax = 170;
                    }

                    if (MIH == false && StreetType == false)
                    {
                        BaseHeightMax = 120;
                        BuildingHeightMax = 160;
                    }

                    if (MIH == true && StreetType == true)
                    {
                        BaseHeightMin = 105;
                        BaseHeightMax = 145;
                        BuildingHeightMax = 200;
                    }

                    if (MIH == true && StreetType == false)
                    {
                        BaseHeightMax = 145;
                        BuildingHeightMax = 190;
                    }
                }

                // With QGF, each BuildingHeightMax is 5 higher than without it, e.g. MIH true and
                // StreetType true gives 205 instead of 200.
                if (QGF == true)
                {
                    if (MIH == false && StreetType == true)
                    {
                        BaseHeightMin = 105;
                        BaseHeightMax = 125;
                        BuildingHeightMax = 175;
                    }


                    if (MIH == false && StreetType == false)
                    {
                        BaseHeightMax = 125;
                        BuildingHeightMax = 165;
                    }

                    if (MIH == true && StreetType == true)
                    {
                        BaseHeightMin = 105;
                        BaseHeightMax = 145;
                        BuildingHeightMax = 205;
                    }

                    if (MIH == true && StreetType == false)
                    {
                        BaseHeightMax = 145;
                        BuildingHeightMax = 195;
                    }

                }
                ReadMe = "Street Type affects the numbers." +
                    "\r\nContextual District. Tower option not applicable";
            }




            else if (ZoneDist == "R10A")
            {
                // R10A: FAR 10 or 12; with StreetType true, BaseHeightMin becomes 125.
                if (LotType == true)
                {
                    LotCoverage = 1f;
                }
                else
                {
                    LotCoverage = 0.7;
                }

                if (MIH == false)
                {
                    ResidentialFAR = 10;
                }

                if (MIH == true)
                {
                    ResidentialFAR = 12;
                }

                CommunityFAR = 10;
                BaseHeightMin = 60;
                if (QGF == false)
                {
                    // E.g. MIH false and StreetType true gives 125/155/210; MIH true and
                    // StreetType false keeps 60 with 155/210.
                    if (MIH == false && StreetType == true)
                    {
                        BaseHeightMin = 125;
                        BaseHeightMax = 155;
                        BuildingHeightMax = 210;
                    }

                    if (MIH == false && StreetType == false)
                    {
                        BaseHeightMax = 125;
                        BuildingHeightMax = 185;
                    }

                    if (MIH == true && StreetType == true)
                    {
                        BaseHeightMin = 125;
                        BaseHeightMax = 155;
                        BuildingHeightMax = 230;
                    }

                    if (MIH == true && StreetType == false)
                    {
                        BaseHeightMax = 155;
                        BuildingHeightMax = 210;
                    }





                }

                // With QGF, building caps go up by 5 (210 to 215, 230 to 235, 185 stays 185 for
                // MIH false without StreetType).
                if (QGF == true)
                {
                    if (MIH == false && StreetType == true)
                    {
                        BaseHeightMin = 125;
                        BaseHeightMax = 155;
                        BuildingHeightMax = 215;
                    }

                    if (MIH == false && StreetType == false)
                    {
                        BaseHeightMax = 125;
                        BuildingHeightMax = 185;
                    }

                    if (MIH == true && StreetType == true)
                    {
                        BaseHeightMin = 125;
                        BaseHeightMax = 155;
                        BuildingHeightMax = 235;
                    }

                    if (MIH == true && StreetType == false)
                    {
                        BaseHeightMax = 155;
                        BuildingHeightMax = 215;
                    }
                   
                    
                }
                ReadMe = "Street Type affects the numbers."+
                    "\r\nContextual District. Tower option not applicable";
            }

            else if (ZoneDist == "R10X")
            {
                // R10X: heights do not depend on QGF, MIH or StreetType.
                if (LotType == true)
                {
                    LotCoverage = 1f;
                }
                else
                {
                    LotCoverage = 0.7;
                }

                if (MIH == false)
                {
                    ResidentialFAR = 10;
                }

                if (MIH == true)
                {
                    ResidentialFAR = 12;
                }

                CommunityFAR = 10;
                BaseHeightMin = 60;
                BaseHeightMax = 85;
                // The building cap is the value of ZoningEnvelope.AbsoluteHeightMax.
                BuildingHeightMax = ZoningEnvelope.AbsoluteHeightMax;
                
                ReadMe = "No limit of Building Height for R9D." +
                    "If facing elevated rail, BaseHeightMin=15, BaseHeightMax=25." +
                    "\r\nContextual District. Tower option not applicable";
            }



            // QH, HF
            else if (ZoneDist == "R6")
            {
                // R6 lot coverage: 1.0 with LotType; otherwise 0.65 only when StreetType is true
                // and MIH is false; 0.6 for every other case.
                if (LotType == true)
                {
                    LotCoverage = 1f;
                }

                else if (StreetType == true && MIH == false)
                {
                    LotCoverage = 0.65;
                }

                else
                {
                    LotCoverage = 0.6;
                }

                

                // Under QH, FAR is 2.2 or 3 without MIH and 2.42 or 3.6 with it, chosen by
                // StreetType.
                if (Tower == "QH")
                {
                    if (MIH == false)
                    {
                        if (StreetType == false)
                        {
                            ResidentialFAR = 2.2;
                        }

                        if (StreetType == true)
                        {
                            ResidentialFAR = 3;
                        }
                    }

                    if (MIH == true)
                    {
                        if (StreetType == false)
                        {
                            ResidentialFAR = 2.42;
                        }

                        if (StreetType == true)
                        {
                            ResidentialFAR = 3.6;
                        }
                    }

                    
                    CommunityFAR = 4.8;
                    BaseHeightMin = 30;
                    // MIH false with StreetType true raises BaseHeightMin to 40 and gives 65/70,
                    // or 65/75 with QGF.
                    if (MIH == false && StreetType)
                    {
                        BaseHeightMin = 40;
                        BaseHeightMax = 65;
                        BuildingHeightMax = 70;
                        if(QGF == true)
                        {
                            BuildingHeightMax = 75;
                        }
                    }

                    // QGF does not affect this combination, which keeps BaseHeightMin 30 with
                    // 45/55.
                    if (MIH == false && StreetType == false)
                    {
                        BaseHeightMax = 45;
                        BuildingHeightMax = 55;
                    }

                    if (MIH == true && StreetType == true)
                    {
                        BaseHeightMin = 40;
                        BaseHeightMax = 65;
                        BuildingHeightMax = 80;
                        if (QGF == true)
                        {
                            BuildingHeightMax = 85;
                        }
                    }

                    // MIH true with StreetType false keeps BaseHeightMin 30 but caps the building
                    // at 80, or 85 with QGF.
                    if (MIH == true && StreetType == false)
                    {
                        BaseHeightMax = 45;
                        BuildingHeightMax = 80;
                        if (QGF == true)
                        {
                            BuildingHeightMax = 85;
                        }
                    }

                }

                // HeightFactor sets only FAR, the open space ratio range and the sky exposure
                // plane; coverage comes from above and the heights are not assigned.
                if (Tower == "HeightFactor")
                {
                    ResidentialFAR = 3.44;
                    OpenSpaceRatioMin = 15.5;
                    OpenSpaceRatioMax = 25.5;
                    SkyExposurePlane = 60;

                    // This Slope is replaced by the later slope/setback stage, which gives the
                    // same 2.7 or 5.6 unless SkyExPlType is true.
                    if (StreetType == false)
                    {
                        Slope = 2.7;
                    }

                    if (StreetType == true)
                    {
                        Slope = 5.6;
                    }

                }

                // R6 clears ReadMe, so any earlier note is dropped.
                ReadMe = "";
            }




            // QH, HF
            else if (new[] { "R7", "R7-1", "R7-2" }.Contains(ZoneDist))
            {

                // One branch serves the codes "R7", "R7-1" and "R7-2"; only CommunityFAR differs
                // between them.
                if (LotType == true)
                {
                    LotCoverage = 1f;
                }
                else
                {
                    LotCoverage = 0.65;
                }
                
                

                if (Tower == "QH")
                {
                    if (MIH == false)
                    {
                        if (StreetType == false)
                        {
                            ResidentialFAR = 3.44;
                        }

                        if (StreetType == true)
                        {
                            ResidentialFAR = 4;
                        }
                    }

                    // With MIH, FAR is 4.6 whatever StreetType is.
                    if (MIH == true)
                    {
                        ResidentialFAR = 4.6;
                    }

                    CommunityFAR = 6.5;
                    // Overrides the shared 6.5 for R7-1 only; R7 and R7-2 keep 6.5.
                    if (ZoneDist == "R7-1")
                    {
                        CommunityFAR = 4.8;
                    }

                    BaseHeightMin = 40;
                    // E.g. MIH false and StreetType true gives 75/80, or 75/85 with QGF; without
                    // StreetType it is 65/75 whatever QGF is.
                    if (MIH == false && StreetType)
                    {

                        BaseHeightMax = 75;
                        BuildingHeightMax = 80;
                        if (QGF == true)
                        {
                            BuildingHeightMax = 85;
                        }
                    }

                    if (MIH == false && StreetType == false)
                    {
                        BaseHeightMax = 65;
                        BuildingHeightMax = 75;
                    }

                    if (MIH == true && StreetType == true)
                    {
                        BaseHeightMax = 75;
                        BuildingHeightMax = 100;
                        if (QGF == true)
                        {
                            BuildingHeightMax = 105;
                        }
                    }

                    if (MIH == true && StreetType == false)
                    {
                        BaseHeightMax = 65;
                        BuildingHeightMax = 100;
                        if (QGF == true)
                        {
                            BuildingHeightMax = 105;
                        }
                    }
                }

                if (Tower == "HeightFactor")
                {
                    ResidentialFAR = 3.44;
                    OpenSpaceRatioMin = 15.5;
                    OpenSpaceRatioMax = 25.5;
                    SkyExposurePlane = 60;

                    if (StreetType == false)
                    {
                        Slope = 2.7;
                    }

                    if (StreetType == true)
                    {
                        Slope = 5.6;
                    }

                }

                ReadMe = "R7QH include R7-1 and R7-2, with different CommunityFAR";
            }

            // QH, HF
            else if (ZoneDist == "R8")
            {
                // R8: under QH, CommunityFAR is 10 and BaseHeightMin 60.
                if (LotType)
                {
                    LotCoverage = 1f;
                }
                else
                {
                    LotCoverage = 0.7;
                }
                

                if (Tower == "QH")
                {
                    if (MIH == false)
                    {
                        if (StreetType == false)
                        {
                            ResidentialFAR = 6.02;
                        }

                        if (StreetType == true)
                        {
                            ResidentialFAR = 7.2;
                        }
                    }

                    // MIH gives 7.2 whatever StreetType is, which is also the non-MIH StreetType
                    // true value.
                    if (MIH == true)
                    {
                        ResidentialFAR = 7.2;
                    }

                    CommunityFAR = 10;
                    BaseHeightMin = 60;
                    if (MIH == false && StreetType)
                    {

                        BaseHeightMax = 115;
                        BuildingHeightMax = 130;
                        if (QGF == true)
                        {
                            BuildingHeightMax = 135;
                        }
                    }

                    if (MIH == false && StreetType == false)
                    {
                        BaseHeightMax = 85;
                        BuildingHeightMax = 115;
                    }

                    // With MIH, heights are 105/215 for both StreetType values, and QGF is
                    // ignored.
                    if (MIH == true)
                    {
                        BaseHeightMax = 105;
                        BuildingHeightMax = 215;
                    }
                }

                // R8 HeightFactor uses a narrower open space ratio range (5.9 to 11.9) and a plane
                // of 85.
                if (Tower == "HeightFactor")
                {
                    ResidentialFAR = 6.02;
                    OpenSpaceRatioMin = 5.9;
                    OpenSpaceRatioMax = 11.9;
                    SkyExposurePlane = 85;

                    if (StreetType == false)
                    {
                        Slope = 2.7;
                    }

                    if (StreetType == true)
                    {
                        Slope = 5.6;
                    }

                }
            }




            // QH, TOB, HF
            else if (ZoneDist == "R9")
            {
                // R9: the QH height table matches R9A's exactly, but CommunityFAR is 10 and MIH
                // FAR is 8.
                if (LotType == true)
                {
                    LotCoverage = 1f;
                }
                else
                {
                    LotCoverage = 0.7;
                }

                

                if (Tower == "QH")
                {
                    if (MIH == false)
                    {
                        ResidentialFAR = 7.52;
                    }

                    if (MIH == true)
                    {
                        ResidentialFAR = 8;
                    }

                    CommunityFAR = 10;
                    BaseHeightMin = 60;
                    if (QGF == false)
                    {
                        if (MIH == false && StreetType == true)
                        {
                            BaseHeightMax = 105;
                            BuildingHeightMax = 145;
                        }

                        if (MIH == false && StreetType == false)
                        {
                            BaseHeightMax = 95;
                            BuildingHeightMax = 135;
                        }

                        if (MIH == true && StreetType == true)
                        {
                            BaseHeightMax = 125;
                            BuildingHeightMax = 170;
                        }

                        if (MIH == true && StreetType == false)
                        {
                            BaseHeightMax = 125;
                            BuildingHeightMax = 160;
                        }
                    }

                    if (QGF == true)
                    {
                        if (MIH == false && StreetType == true)
                        {
                            BaseHeightMax = 105;
                            BuildingHeightMax = 145;
                        }

                        if (MIH == false && StreetType == false)
                        {
                            BaseHeightMax = 95;
                            BuildingHeightMax = 135;
                        }

                        if (MIH == true && StreetType == true)
                        {
                            BaseHeightMax = 125;
                            BuildingHeightMax = 175;
                        }

                        if (MIH == true && StreetType == false)
                        {
                            BaseHeightMax = 125;
                            BuildingHeightMax = 165;
                        }
                    }

                    // ReadMe is assigned only under QH, so the other tower options keep the
                    // previous text.
                    ReadMe = "Contextual District. Tower option not applicable" +
                        "\r\nR9 Quality Housing.Not checked yet";

                }

                // TowerOnABase sets FAR and base heights only; CommunityFAR stays 0, and
                // BuildingHeightMax keeps its earlier value.
                if (Tower == "TowerOnABase")
                {
                    if (MIH == false)
                    {
                        ResidentialFAR = 7.52;
                    }
                    else
                    {
                        ResidentialFAR = 8;
                    }
                    BaseHeightMin = 60;
                    BaseHeightMax = 85;

                }

                // R9 HeightFactor open space ratio range is 1 to 9.
                if (Tower == "HeightFactor")
                {
                    ResidentialFAR = 7.52;
                    OpenSpaceRatioMin = 1;
                    OpenSpaceRatioMax = 9;
                    SkyExposurePlane = 85;
                    if (StreetType == false)
                    {
                        Slope = 2.7;
                    }

                    if (StreetType == true)
                    {
                        Slope = 5.6;
                    }

                }

            }







            // QH, TOB, HF
            else if (ZoneDist == "R10")
            {
                // R10 under QH repeats the R10A tables but uses an if/else pattern per tower
                // option.
                if (LotType == true)
                {
                    LotCoverage = 1f;
                }
                else
                {
                    LotCoverage = 0.7;
                }

                if (Tower == "QH")
                {
                    if (MIH == false)
                    {
                        ResidentialFAR = 10;
                    }

                    if (MIH == true)
                    {
                        ResidentialFAR = 12;
                    }

                    CommunityFAR = 10;
                    BaseHeightMin = 60;

                    if (QGF == false)
                    {
                        if (MIH == false && StreetType == true)
                        {
                            BaseHeightMin = 125;
                            BaseHeightMax = 155;
                            BuildingHeightMax = 210;
                        }

                        if (MIH == false && StreetType == false)
                        {
                            BaseHeightMax = 125;
                            BuildingHeightMax = 185;
                        }

                        if (MIH == true && StreetType == true)
                        {
                            BaseHeightMin = 125;
                            BaseHeightMax = 155;
                            BuildingHeightMax = 230;
                        }

                        if (MIH == true && StreetType == false)
                        {
                            BaseHeightMax = 155;
                            BuildingHeightMax = 210;
                        }



                    }

                    if (QGF == true)
                    {
                        if (MIH == false && StreetType == true)
                        {
                            BaseHeightMin = 125;
                            BaseHeightMax = 155;
                            BuildingHeightMax = 215;
                        }

                        if (MIH == false && StreetType == false)
                        {
                            BaseHeightMax = 125;
                            BuildingHeightMax = 185;
                        }

                        if (MIH == true && StreetType == true)
                        {
                            BaseHeightMin = 125;
                            BaseHeightMax = 155;
                            BuildingHeightMax = 235;
                        }

                        if (MIH == true && StreetType == false)
                        {
                            BaseHeightMax = 155;
                            BuildingHeightMax = 215;
                        }



                    }

                    // R10 reuses the R9 ReadMe text.
                    ReadMe = "Contextual District. Tower option not applicable" +
                        "\r\nR9 Quality Housing.Not checked yet";
                }

                // As in R9, only FAR (10 or 12) and the base heights 60/85 are set.
                if (Tower == "TowerOnABase")
                {
                    if (MIH == false)
                    {
                        ResidentialFAR = 10;
                    }
                    else
                    {
                        ResidentialFAR = 12;
                    }
                    BaseHeightMin = 60;
                    BaseHeightMax = 85;

                }

                // R10 HeightFactor sets no open space ratios, so earlier values remain.
                if (Tower == "HeightFactor")
                {
                    ResidentialFAR = 10;
                    SkyExposurePlane = 85;
                    if (StreetType == false)
                    {
                        Slope = 2.7;
                    }

                    if (StreetType == true)
                    {
                        Slope = 5.6;
                    }

                }

            }




            // Both flags are reset on every call because only some branches below set them.
            ComTower = false;
            SD = false;

            // The commercial else-if chain sets only BaseHeightMax and the flags, e.g. "C6-4"
            // gives ComTower true and BaseHeightMax 85; coverage and building height are not
            // touched.
            if (new[] { "C4-7", "C5-2", "C5-3", "C5-4", "C5-5", "C6-4", "C6-5", "C6-6",
                    "C6-7", "C6-8", "C6-9" }.Contains(ZoneDist))
            {
                ComTower = true;
                BaseHeightMax = 85;
            }

            else if (new[] { "C3", "C4-1", "C8-1" }.Contains(ZoneDist))
            {
                // E.g. "C3" caps BaseHeightMax at 30 and leaves SD false.
                BaseHeightMax = 30;
            }

            else if (new[] { "C1-6", "C2-6", "C4-2", "C4-3", "C4-4", "C4-5", "C7", "C8-2",  "C8-3" }.Contains(ZoneDist))
            {
                BaseHeightMax = 60;
            }

            else if (new[] { "C1-7", "C1-8", "C1-9", "C2-7", "C2-8", "C4-6", "C4-7", "C5-1", "C6-1",
                    "C6-2", "C6-3", "C8-4" }.Contains(ZoneDist))
            {
                BaseHeightMax = 85;
            }

            else
            {
                // Reached by every residential, manufacturing or unlisted code, so those always
                // end with SD true.
                SD = true;
            }


            // The four StreetType/SkyExPlType pairs are mutually exclusive; exactly one sets Slope
            // and Setback, overwriting any HeightFactor slope.
            if (StreetType == false && SkyExPlType == false)
            {
                Slope = 2.7;
                Setback = 20;
            }

            if (StreetType == true && SkyExPlType == false)
            {
                Slope = 5.6;
                Setback = 15;
            }

            if (StreetType == false && SkyExPlType == true)
            {
                Slope = 3.7;
                Setback = 15;
            }

            if (StreetType == true && SkyExPlType == true)
            {
                Slope = 7.6;
                Setback = 10;
            }


            // CommercialFAR
            ComFAR = 0;
            // Each commercial FAR check is an independent if, so a code in more than one list
            // would take the last match; unlisted codes keep 0.
            if (new[] { "C3" }.Contains(ZoneDist))
            {
                ComFAR = 0.5;
            }

            if (new[] { "C4-1", "C8-1" }.Contains(ZoneDist))
            {
                ComFAR = 1;
            }

            // C1 and C2 codes get FAR 2; C1-1 to C2-5 are in no height list, so they also get SD
            // true.
            if (new[] { "C1-1", "C1-2", "C1-3", "C1-4", "C1-5", "C2-1", "C2-2", "C2-3", "C2-4", "C2-5",
                    "C1-6", "C1-7", "C1-8", "C1-9", "C2-6", "C2-7", "C2-8", "C7", "C8-2", "C8-3"}.Contains(ZoneDist))
            {
                ComFAR = 2;
            }

            if (new[] { "" }.Contains(ZoneDist))
            {
                ComFAR = 3;
            }

            // E.g. "C4-3" gets ComFAR 3.4 here and BaseHeightMax 60 from the earlier chain.
            if (new[] { "C4-2", "C4-3", "C4-4", "C4-5" }.Contains(ZoneDist))
            {
                ComFAR = 3.4;
            }

            if (new[] { "C5-1" }.Contains(ZoneDist))
            {
                ComFAR = 4;
            }

            if (new[] { "C8-4" }.Contains(ZoneDist))
            {
                ComFAR = 5;
            }

            if (new[] { "C6-1", "C6-2", "C6-3" }.Contains(ZoneDist))
            {
                ComFAR = 6;
            }

            if (new[] { "" }.Contains(ZoneDist))
            {
                ComFAR = 9;
            }

            // Gives 10, e.g. "C6-4"; the larger 15 belongs to the list that follows.
            if (new[] { "C4-6", "C5-2", "C4-7", "C5-4", "C6-4", "C6-5", "C6-8" }.Contains(ZoneDist))
            {
                ComFAR = 10;
            }

            // E.g. "C5-3" gets ComFAR 15 along with ComTower true and BaseHeightMax 85.
            if (new[] { "C5-3", "C5-5", "C6-6", "C6-7", "C6-9" }.Contains(ZoneDist))
            {
                ComFAR = 15;
            }

            // ManufacturingFAR
            if (new[] { "M1-1" }.Contains(ZoneDist))
            {
                // ManFAR is 0 from the reset at the top unless one of these lists matches: 1, 2, 5
                // or 10.
                ManFAR = 1;
            }

            if (new[] { "M1-2", "M1-4", "M2-1", "M2-3", "M3", "M3-1" }.Contains(ZoneDist))
            {
                ManFAR = 2;
            }

            if (new[] { "M1-3", "M1-5", "M2-2", "M2-4" }.Contains(ZoneDist))
            {
                ManFAR = 5;
            }

            if (new[] { "M1-6" }.Contains(ZoneDist))
            {
                ManFAR = 10;
            }

            // ManFAR update

            if (CF)
            {
                // With CF, M1 codes are replaced: e.g. M1-4 goes from 2 to 6.5 and M1-6 stays 10;
                // M2 and M3 codes are unchanged.
                if (new[] { "M1-1" }.Contains(ZoneDist))
                {
                    ManFAR = 2.4;
                }

                if (new[] { "M1-2" }.Contains(ZoneDist))
                {
                    ManFAR = 4.8;
                }

                if (new[] { "M1-3", "M1-4", "M1-5" }.Contains(ZoneDist))
                {
                    ManFAR = 6.5;
                }

                if (new[] { "M1-6" }.Contains(ZoneDist))
                {
                    ManFAR = 10;
                }
            }

            // These pairs repeat the earlier slope/setback table, so non-M codes end with the same
            // values; the M checks then add envelope limits.
            if (SkyExPlType == false)
            {
                if (StreetType == false)
                {
                    Setback = 20;
                    Slope = 2.7;
                }

                if (StreetType == true)
                {
                    Setback = 15;
                    Slope = 5.6;
                }
                // M1-1 overrides the slope with 1 while keeping the 20 or 15 setback, and caps the
                // base at 30 with 2 floors.
                if (new[] { "M1-1" }.Contains(ZoneDist))
                {
                    BaseHeightMax = 30;
                    BaseFloorMax = 2;
                    Slope = 1;
                }

                if (new[] { "M1-2", "M1-4", "M2-1", "M2-3", "M3", "M3-1" }.Contains(ZoneDist))
                {
                    BaseHeightMax = 60;
                    BaseFloorMax = 4;
                }

                // E.g. "M2-2" gets BaseHeightMax 85 and BaseFloorMax 6.
                if (new[] { "M1-3", "M1-5", "M1-6", "M2-2", "M2-4" }.Contains(ZoneDist))
                {
                    BaseHeightMax = 85;
                    BaseFloorMax = 6;
                }
            }

            // This block sets no BaseFloorMax, so M districts keep whatever value an earlier call
            // left.
            if (SkyExPlType == true)
            {
                if (StreetType == false)
                {
                    Setback = 15;
                    Slope = 3.7;
                }

                if (StreetType == true)
                {
                    Setback = 10;
                    Slope = 7.6;
                }
                // M1-1 uses Slope 1.4 here in place of 3.7 or 7.6; the setback stays 15 or 10.
                if (new[] { "M1-1" }.Contains(ZoneDist))
                {
                    BaseHeightMax = 30;
                    Slope = 1.4;
                }

                if (new[] { "M1-2", "M1-4", "M2-1", "M2-3", "M3", "M3-1" }.Contains(ZoneDist))
                {
                    BaseHeightMax = 60;
                }

                if (new[] { "M1-3", "M1-5", "M1-6", "M2-2", "M2-4" }.Contains(ZoneDist))
                {
                    BaseHeightMax = 85;
                }
            }
            

        }
    }
}
