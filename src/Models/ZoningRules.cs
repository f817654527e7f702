/*
 * Holds the numeric rule set for one zoning scenario as plain settable properties, with no
 * validation or derived values.
 */
namespace UDTools.Models {
    public class ZoningRules {

        /// <summary>
        /// ID and Note default to empty strings rather than null.
        /// </summary>
        public string ID { get; set; } = "";
        public string Note { get; set; } = "";
        /// <summary>
        /// Each FAR is multiplied by the lot area in ZoningLot.GetAvailableZFA to give that use's
        /// floor-area allowance.
        /// </summary>
        public float ResidentialFAR { get; set; }
        public float CommunityFacilityFAR { get; set; }
        public float CommercialFAR { get; set; }
        public float ManufacturingFAR { get; set; }
        public float BaseHeightMin { get; set; }
        /// <summary>
        /// A value above zero turns on the front setback cut, which starts at this height.
        /// </summary>
        public float BaseHeightMax { get; set; }
        /// <summary>
        /// Zero or less makes the envelope fall back to ZoningEnvelope.AbsoluteHeightMax.
        /// </summary>
        public float BldgHeightMax { get; set; }
        public float SkyPlaneSlope { get; set; }
        public float SkyPlaneSetback { get; set; }
        public float SkyPlaneHeight { get; set; }
        public float LotCoverageMax { get; set; }
        public float ResidentialParkingPct { get; set; }
        public float ResidentialParkingWaiver { get; set; }
        public float CommunityFacilityParkingFactor { get; set; }
        public float CommunityFacilityParkingWaiver { get; set; }
        public float CommunityFacilityLoading { get; set; }
        public float CommercialParkingFactor { get; set; }
        public float CommercialParkingWaiver { get; set; }
        public float CommercialLoading { get; set; }
        public float ManufacturingParkingFactor { get; set; }
        public float ManufacturingParkingWaiver { get; set; }
        public float ManufacturingLoading { get; set; }

        // Constructors
        public ZoningRules() {
        }
    }
}
