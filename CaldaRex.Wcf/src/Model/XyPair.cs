/*
 * Pairs an X and a Y value as a data contract so per-axis settings travel together and print as
 * {x=…, y=…}.
 */
using System.Runtime.Serialization;

namespace CaldaRex.Wcf.Model
{
    [DataContract]
    public class XyPair<T>
    {
        [DataMember]
        public T X { get; set; }

        [DataMember]
        public T Y { get; set; }

        public XyPair(T x, T y)
        {
            X = x;
            Y = y;
        }

        public override string ToString()
        {
            return $"{{x={X}, y={Y}}}";
        }
    }
}
