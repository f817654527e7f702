/*
 * Holds one floor of a building: its Brep geometry, a zoning use, its elevation and height, and a
 * gross floor area that CalcHelpers.MeasureGFA sets when geometry is passed in.
 */
using System.Collections.Generic;
using Rhino.Geometry;
using UDTools.Helpers;

namespace UDTools.Models
{
    public class BuildingStorey
    {
        public int Reference { get; set; }
        public int Elevation { get; set; }
        public int GrossHeight { get; set; }
        public bool EntranceLevel { get; set; }
        public bool IsValid { get; set; }
        public ZoningUse Use { get; set; }
        public List<Brep> Geom { get; set; }
        public int GFA { get; set; }

        /// <summary>
        /// With no geometry the storey keeps GFA at 0 and IsValid false; only the Brep constructors
        /// mark it valid.
        /// </summary>
        public BuildingStorey()
        {
            Geom = new List<Brep>();
            Use = new ZoningUse();
            IsValid = false;
        }

        public BuildingStorey(Brep brep)
        {
            Geom = new List<Brep>() { brep };
            Use = new ZoningUse();
            GFA = CalcHelpers.MeasureGFA(brep);
            IsValid = true;
        }

        public BuildingStorey(List<Brep> breps)
        {
            // Geom refers to the caller's list itself, so later edits to that list show here while
            // GFA keeps the value measured now.
            Geom = breps;
            Use = new ZoningUse();
            GFA = CalcHelpers.MeasureGFA(breps);
            IsValid = true;
        }
    }
}
