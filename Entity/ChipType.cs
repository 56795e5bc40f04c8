/*
 * Plain data holder pairing an integer Id with a Name.
 */
namespace PCM.Context.Entity
{
    public class ChipType
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
