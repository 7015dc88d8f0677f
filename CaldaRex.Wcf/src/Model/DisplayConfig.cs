/*
 * Carries the display description returned by GetDisplayConfig as a data contract, with per-axis
 * values held in XyPair. The service fills the serialized members, while the members marked
 * IgnoreDataMember are recomputed from them on every read. After deserialization, Gamma and
 * IsSlanted get defaults if the message left them empty.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CaldaRex.Wcf.Model
{
    [DataContract]
    public class DisplayConfig
    {
        [DataMember]
        public string DisplayId { get; set; }

        [DataMember]
        public string DisplayClass { get; set; }

        [DataMember]
        public float Beta { get; set; }

        [DataMember]
        public XyPair<float> DotPitchInMm { get; set; }

        [DataMember]
        public XyPair<int> PanelResolution { get; set; }


        [DataMember]
        public XyPair<int> NumViews { get; set; }

        [DataMember]
        public XyPair<float> AlignmentOffset { get; set; }

        [DataMember]
        public XyPair<IList<float>> ViewSharpeningCoefficients { get; set; }

        [DataMember]
        public int SystemDisparity { get; set; }

        [DataMember]
        public float[][] InterlacingMatrix { get; set; }

        [DataMember]
        public float[] InterlacingVector { get; set; }

        [DataMember]
        public float ConvergenceDistance { get; set; }

        [DataMember]
        public float CenterViewNumber { get; set; }

        [DataMember]
        public XyPair<float> ViewboxSize { get; set; }

        [DataMember]
        public bool ? IsSlanted ;

        [DataMember]
        public float ? Gamma ;



        /// <summary>
        /// Multiplies pixels by dot pitch on each axis and truncates, so 1920 pixels at 0.25 mm
        /// give 480.
        /// </summary>
        [IgnoreDataMember]
        public XyPair<int> DisplaySizeInMm => new XyPair<int>((int)(PanelResolution.X * DotPitchInMm.X), (int)(PanelResolution.Y * DotPitchInMm.Y));

        /// <summary>
        /// Integer division by three drops any remainder, so 1000 pixels give 333.
        /// </summary>
        [IgnoreDataMember]
        public XyPair<int> ViewResolution => new XyPair<int>(PanelResolution.X / 3, PanelResolution.Y / 3);

        [IgnoreDataMember]
        public XyPair<IList<float>> ViewSharpeningKernel
        {
            get
            {
                // Needs at least two coefficients on each axis; only the first two are read.
                IList<float> xKernel = viewSharpeningCoefficientsToKernel(ViewSharpeningCoefficients.X[0], ViewSharpeningCoefficients.X[1]);
                IList<float> yKernel = viewSharpeningCoefficientsToKernel(ViewSharpeningCoefficients.Y[0], ViewSharpeningCoefficients.Y[1]);
                return new XyPair<IList<float>>(xKernel, yKernel);
            }
        }

        private IList<float> viewSharpeningCoefficientsToKernel(float a, float b)
        {
            // Dividing by 1 - 2a - 2b makes the five taps sum to 1; with a = 0.1 and b = 0.05 the
            // divisor is 0.7 and the center tap about 1.43. When a + b equals 0.5 the divisor is
            // zero and the taps become infinite or NaN.
            float divisor = 1 - 2*a - 2*b;
            return new List<float>()
            {
                -b/divisor,
                -a/divisor,
                1/divisor,
                -a/divisor,
                -b/divisor
            };
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext c)
        {
            // A missing Gamma becomes 2.2 and a missing IsSlanted becomes true, so readers get
            // values even when the service never sends these fields.
            Gamma = Gamma.HasValue ? Gamma : 2.2f;
            IsSlanted = IsSlanted.HasValue ? IsSlanted : true;

        }

    }
}
