/*
 * Scans one gate of a 16-bit sampled waveform for its highest and lowest samples beyond a
 * threshold, and for the first rising and falling threshold crossings. Each gate's findings go
 * into results as a PeakDetectorResults. The constructor that takes a waveform and a gate tree
 * processes the gates at once. ProcessWF handles one gate, given its reference time and a valid
 * flag. Times are reported both in microseconds and as sample counts from the gate start, and a
 * gate with children also gets a FollowerTime taken from its chosen edge.
 */
namespace nsNorriRix.nsAPI
{
    public class PeakDetector16 : PeakDetectorBase
    {
        public PeakDetector16()
        {
            // Full scale for signed 16-bit samples; gate thresholds are fractions of this value.
            maxValue = 32768;
        }

        public PeakDetector16(PDWaveForm wvfrm, GateNode gtree)
        {
            maxValue = 32768;
            gateTree = gtree;
            wf = wvfrm;
            ProcessGates(gateTree);
        }

        protected override void ProcessWF(GateNode gn, double refTime, bool valid)
        {
            // A gate with an empty ID produces no record at all.
            if (gn.ID == "") return;
            int posPeakAmp = 0;
            int negPeakAmp = 0;
            PeakDetectorResults item = new PeakDetectorResults();
            // A gate threshold of 0.25 gives 8192 counts. The same value, negated, is the bound
            // for the negative peak.
            int Threshold = (int)(gn.Threshold * maxValue);
            double samplerate = wf.wfParams.sampRate.MHz;
            // Sample index of refTime, with the rate in MHz and refTime in microseconds: 100 MHz
            // and 2.5 µs give 250.
            int Start = (int)(samplerate * refTime);

            //set default values
            item.Start = Start;
            item.AbsStart.us = gn.Start.us + refTime;
            item.GateStart = gn.Start;
            item.GateLen = gn.Length;
            item.Length = (int)(gn.Length.us * samplerate);
            item.GateThresh = Threshold;
            item.Thresh = Threshold;
            item.GateID = gn.ID;
            item.PosPeakFound = false;
            item.NegPeakFound = false;

            //check if this gate was N/A
            if (!valid)
            {
                // An invalid gate still adds a record holding only the defaults, and passes
                // refTime on unchanged as FollowerTime when it has children.
                if (gn.Children.Length > 0) item.FollowerTime = new Time(refTime);
                results.Add(item);
                return;
            }

            //startTime can be negative
            double absStart = 0;
            int absStartInt = 0;
            // A gate starting before the waveform is clamped to sample 0, while absStart and
            // absStartInt keep the cut-off part so times stay measured from the unclamped start.
            // For example, Start = -50 at 100 MHz gives absStart = -0.5 µs and a window 0.5 µs
            // shorter. A peak at sample 30 then reports 0.8 µs and TPP 80.
            if (Start < 0)
            {
                absStart = (double)Start / samplerate;
                absStartInt = Start;
                Start = 0;
            }

            //the gate can reach past the wf length
            double gateLenUs = gn.Length.us + absStart;
            int gateLen = (int)(samplerate * gateLenUs);
            // Clipping the length keeps the loop inside the sample array.
            if (Start + gateLen > wf.Length) gateLen = wf.Length - Start;

            //if the gate is outside the waveform range, return
            bool invalidGate = false;
            if (Start > wf.Length) invalidGate = true;
            if (Start + gateLen < 0) invalidGate = true;
            // Unlike the invalid case, a gate lying wholly outside the waveform adds no record.
            if (invalidGate) return;

            //set additional defaults
            item.PosPeak = -32768;
            // Extreme starting values that any qualifying sample can beat; the threshold tests
            // below still decide whether a peak counts.
            item.NegPeak = 32767;

            for (int i = Start; i < Start + gateLen; i++)
            {
                short data = wf[i];
                // Strict comparisons keep the earliest sample when two share the peak value.
                if (data > item.PosPeak && data > Threshold)
                {
                    item.PosPeak = data;
                    item.PosPeakFound = true;
                    item.PPA = data;
                    posPeakAmp = i;
                    item.PosPeakTime.us = ((double)(i - Start) / samplerate) - absStart;
                    item.TPP = i - Start - absStartInt;
                }
                if (data < item.NegPeak && data < -Threshold)
                {
                    item.NegPeak = data;
                    item.NegPeakFound = true;
                    item.NPA = data;
                    negPeakAmp = i;
                    item.NegPeakTime.us = ((double)(i - Start) / samplerate) - absStart;
                    item.TNP = i - Start - absStartInt;
                }
                // Only the first crossing is kept. The first sample of the window can never be an
                // edge, because it has no predecessor inside the gate.
                if (item.PosEdgeFound == false)
                {
                    if (data > Threshold)
                    {
                        if (i > Start)
                        {
                            if (wf[i - 1] <= Threshold)
                            {
                                item.PosEdgeFound = true;
                                item.PosEdgeTime.us = ((double)(i - Start) / samplerate) - absStart;
                                item.TRE = i - Start - absStartInt;
                            }
                        }
                    }
                }
                if (item.NegEdgeFound == false)
                {
                    // A falling edge is the first step from at or above Threshold to below it.
                    if (data < Threshold)
                    {
                        if (i > Start)
                        {
                            if (wf[i - 1] >= Threshold)
                            {
                                item.NegEdgeFound = true;
                                item.NegEdgeTime.us = ((double)(i - Start) / samplerate) - absStart;
                                item.TFE = i - Start - absStartInt;
                            }
                        }
                    }
                }
            }

            // For a gate with children, only the edge matching Mode survives, and FollowerTime is
            // that edge's time plus refTime. Any mode other than Rising is handled as falling.
            if (gn.Children.Length > 0)
            {
                item.IsAFollower = true;
                // remove opposing edge
                if (gn.Mode == eEdgeMode.Rising)
                {
                    item.NegEdgeFound = false;
                    item.FollowerTime = new Time(item.PosEdgeTime.us + refTime);
                }
                else
                {
                    item.PosEdgeFound = false;
                    item.FollowerTime = new Time(item.NegEdgeTime.us + refTime);
                }
                // if follower edge not found, set to start time of gate
                if ((item.NegEdgeFound == false) && (item.PosEdgeFound == false))
                {
                    item.FollowerTime.us = ((double)(Start) / samplerate) + absStart;
                }
            }
            else
            {
                item.IsAFollower = false;
            }

            results.Add(item);
        }
    }
}
