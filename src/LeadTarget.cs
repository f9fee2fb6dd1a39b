/*
 * A saved lead list that collected leads go into.
 */
namespace Obsalin
{
    public class LeadTarget
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
