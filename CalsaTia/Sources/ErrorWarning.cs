/*
 * Holds one error or warning entry's code, message and type, all as text.
 */
namespace CalsaTia.Sources
{
    public class ErrorWarning
    {
        public string code { get; set; }
        public string message { get; set; }
        public string errorType { get; set; }
    }
}
