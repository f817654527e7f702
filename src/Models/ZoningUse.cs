namespace UDTools.Models
{
    public class ZoningUse
    {
        /// <summary>
        /// Label is the notation of the Land Use type (e.g. M1-1)
        /// </summary>
        public string Label { get; set; }
        public UseCategory Category { get; set; }
        public UseGroup Group { get; set; }

        // Empty constructor
        public ZoningUse()
        {
            Category = UseCategory.Unknown;
            Group = UseGroup.Unknown;
            Label = "unknown";
        }

        // Useful if trying to match Group numbers from csv with name
        public ZoningUse(int group)
        {
            // Any int is accepted here. Group numbers outside 1–18 get the Unknown category.
            UseGroup usegroup = (UseGroup)group;
            Category = GetUseCategory(usegroup);
            Group = usegroup;
            Label = "unknown";
        }

        public ZoningUse(string label, UseCategory category, UseGroup group)
        {
            Category = category;
            Group = group;
            Label = label;
        }

        // Maps Use Group to their categories for zoning density and bulk purposes
        UseCategory GetUseCategory(UseGroup group)
        {
            var izr = UDToolsPlugin.Instance;
            UseCategory cat = UseCategory.Unknown;
            switch ((int)group)
            {
                case 1:
                case 2:
                    // Single-family, Multifamily
                    cat = UseCategory.Residential;
                    break;
                case 3:
                case 4:
                    // Community facility
                    cat = UseCategory.CommunityFacility;
                    break;
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                case 11:
                case 12:
                case 13:
                case 14:
                case 15:
                    // Retail, Office
                    cat = UseCategory.Commercial;
                    break;
                case 16:
                    // Generally commercial uses
                    // Treat as Manu or Commercial based upon Assumptions settings.
                    cat = izr.Assumptions.TREATGENERALSERVICEASCOMMERCIAL ? UseCategory.Commercial : UseCategory.Manufacturing;
                    break;
                case 17:
                case 18:
                    // Manufacturing
                    cat = UseCategory.Manufacturing;
                    break;
            }
            return cat;
        }

        // Common Zoning Uses
        public static ZoningUse Multifamily = new ZoningUse(2);
        public static ZoningUse GenericCommercial = new ZoningUse(6);
        public static ZoningUse GenericCommunityFacility = new ZoningUse(3);
    }
}
