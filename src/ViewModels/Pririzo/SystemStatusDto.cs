/*
 * Holds system status entries as integer-keyed strings, filled by deserializing broadcast
 * payloads.
 */
namespace CyveLia.ViewModels.Pririzo
{
    using System.Collections.Generic;

    public class SystemStatusDto
    {
        public IList<KeyValuePair<int, string>> SystemStatusItems { get; set; }
    }
}
