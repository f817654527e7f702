/*
 * Enums used by the zoning models. They cover the three default scenarios, what a lot line adjoins
 * and its type, use categories, eighteen numbered use groups plus Unknown, and lot position types.
 */
namespace UDTools.Models
{
  public enum DefaultScenario
  {
    Existing,
    NoAction,
    WithAction
  }

  public enum LotLineAdjoins
  {
    NarrowStreet,
    WideStreet,
    RailROW,
    Park,
    PierheadLine
  }

  public enum LotLineType
  {
    Front,
    Rear,
    Side
  }

  public enum UseCategory
  {
    Residential,
    CommunityFacility,
    Commercial,
    Manufacturing,
    Unknown
  }

  public enum UseGroup
  {
    /// <summary>
    /// Unknown takes the value 0, so each GroupN has the underlying value N; for example, Group12
    /// is 12.
    /// </summary>
    Unknown,
    Group1,
    Group2,
    Group3,
    Group4,
    Group5,
    Group6,
    Group7,
    Group8,
    Group9,
    Group10,
    Group11,
    Group12,
    Group13,
    Group14,
    Group15,
    Group16,
    Group17,
    Group18
  }

  public enum ZoningLotType
  {
    CornerLot,
    ThroughLot,
    InteriorLot
  }
}
