/*
 * Mapping table choices numbered from zero, starting with Original.
 */
namespace GartaVia.Player
{
    public enum MappingTableType
    {
        Original = 0,
        TwinCut,
        Panorama,
        AngleCut,
    }
}
