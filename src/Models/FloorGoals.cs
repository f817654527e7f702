/*
 * Pairs a target floor height with the zoning use assigned to that floor in a massing goals table.
 */
using Newtonsoft.Json;

namespace UDTools.Models
{
    public class FloorGoals
    {
        public double Height { get; set; }
        public ZoningUse Use { get; set; }

        public FloorGoals(double ht, ZoningUse use)
        {
            Height = ht;
            Use = use;
        }
    }
}
