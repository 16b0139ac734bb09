/*
 * Player-side media kinds numbered from zero, with Unknown last at 2.
 */
namespace GartaVia.Player
{
    public enum FileType
    {
        Movie = 0,
        Photo,
        Unknown,
    }
}
