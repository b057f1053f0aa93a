using System;
using JaltaRia;

namespace GalneNor
{
    public enum UpdateStep_t
    {
        None,
        Erase,
        Transfer,
        Verify
    } ;

    public class UpdateEventHandlingClass
    {
        /// <summary>
        /// Static, so every instance shares one current step. It starts at None (the default enum
        /// value) until a matching status string arrives.
        /// </summary>
        static UpdateStep_t currentStep;

        public UpdateStep_t CurrentStep
        {
            get { return currentStep; }
        }

        /// <summary>
        /// Handles each progress event from the firmware update: it redraws the progress line and
        /// records which update stage was last reported.
        /// </summary>
        public void UpdateOccurred(object sender, UpdateEventArgs e)
        {
            // Update the screen with progress or if verification failed,
            // note that we cannot use PercentComplete field for verifying
            if (e.Status != "Verifying Image")
            {
                // dynamic display of progress
                Console.Write(e.Status.PadRight(20) + "\t\t" + e.PercentComplete.ToString().PadLeft(3) + " %\r");
                //each step is completed
                if (e.PercentComplete == 100)
                {
                    // The progress line ends in '\r' so each event overwrites it; this newline
                    // keeps a finished stage on screen before the next one starts.
                    Console.WriteLine("\n");
                }
            }
            else
            {
                // Status is Verifying Image and no percentage...provide user feedback
                Console.WriteLine(e.Status);
                // Verification reports no usable percentage, so plain text is printed here instead
                // of the overwriting progress line.
                Console.WriteLine("Please wait...");
            }

            // Update global enum as we step through the process
            if (e.Status == "Erasing Flash")
            {
                // These status strings must match the event text exactly. Any other status leaves
                // the current step unchanged.
                currentStep = UpdateStep_t.Erase;
            }
            else if (e.Status == "Flashing Firmware")
            {
                currentStep = UpdateStep_t.Transfer;
            }
            else if (e.Status == "Verifying Image")
            {
                currentStep = UpdateStep_t.Verify;
            }
        }
    }
}
