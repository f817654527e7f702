/*
 * Layer names kept as enums. BaseLayer lists context layers such as tax lots, streets, water
 * features and structures, and ScenarioLayer lists a scenario's envelope, use, parking and loading
 * layers.
 */
namespace UDTools
{
  public enum BaseLayer
  {
    Boardwalk,
    Bounds,
    BuildingExisting,
    Ground,
    Hydrography,
    Median,
    OpenSpace,
    Park,
    ParkingLot,
    Plaza,
    RetainingWall,
    Roadbed,
    Shoreline,
    Sidewalk,
    StreetCenterline,
    StreetTree,
    StructureHydro,
    StructureMisc,
    StructureRailroad,
    StructureTransport,
    SwimmingPool,
    TaxLot,
    Zoning
  }

  public enum ScenarioLayer
  {
    Envelope,
    Residential,
    CommunityFacility,
    Commercial,
    Manufacturing,
    Parking,
    BikeParking,
    Loading
  }
}
