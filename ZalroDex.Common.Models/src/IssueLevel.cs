/*
 * Ranks issue severity with explicit values, from None at 0 to Major at 3.
 */
namespace ZalroDex.Common.Models
{
    public enum IssueLevel
    {
        None = 0,
        Minor = 1,
        Medium = 2,
        Major = 3,
    }
}
