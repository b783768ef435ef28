/*
 * A Score subtype that adds no members, so every property comes from Score.
 */
namespace SELMELIN.POCOs
{   
    public class PersonScore:Score
    {

    }
}
