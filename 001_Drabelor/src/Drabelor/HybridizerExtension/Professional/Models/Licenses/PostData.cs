/*
 * JSON request body; the lowercase property names become the JSON keys as written.
 */
namespace Drabelor.HybridizerExtension.Professional.Models.Licenses
{
    public class PostData
    {
        public string email { get; set; }
        public bool newsletter { get; set; }
    }
}
