/*
 * Models a service reply as a success flag, a confirmation reference, and lists of errors and
 * warnings.
 */
using System.Collections.Generic;

namespace CalsaTia.Sources
{
    public class JsonResponse
    {
        public string confirmationReferenceId { get; set; }
        public List<ErrorWarning> error { get; set; }
        public List<ErrorWarning> warning { get; set; }
        public bool success { get; set; }
    }
}
