/*
 * One code within a named coding system; both values are set at construction and stay writable.
 */
namespace GaltaTia.Models.Coding
{
    public class ValneviaCoding
    {
        public string System { get; set; }
        public string Code { get; set; }

        public ValneviaCoding(string system, string code)
        {
            System = system;
            Code = code;
        }
    }
}
