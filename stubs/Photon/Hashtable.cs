// Stand-in for Photon's client library (ExitGames.Client.Photon): the Hashtable that carries properties and
// the serialization protocol setting. Nothing is serialized; values are handed over as they are.
using System.Collections;
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public enum SerializationProtocol
    {
        GpBinaryV16,
        GpBinaryV18
    }

    /// <summary>A missing key reads as null; foreach yields DictionaryEntry.</summary>
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get => TryGetValue(key, out object value) ? value : null;
            set => base[key] = value;
        }

        public new IDictionaryEnumerator GetEnumerator() => ((IDictionary)this).GetEnumerator();

        public override string ToString() => global::Photon.Realtime.Extensions.ToStringFull(this);
    }
}
