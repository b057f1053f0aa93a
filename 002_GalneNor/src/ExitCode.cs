/*
 * Tracks one numeric outcome for a run of the tool and reports it at the end. A new instance
 * starts at 0, meaning success. Each Set method overwrites the stored code with its own fixed
 * value from 1 to 18, so only the last call before reporting counts. ProcessExitCode then prints
 * the code and its message from the table built in the constructor, and returns the same code to
 * the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalneNor
{
    class ExitCode
    {
        private int result;
        /// <summary>
        /// Keys 0 to 18 must cover every value a setter can store, because ProcessExitCode reads
        /// this with the indexer, which throws KeyNotFoundException for a missing key; a new setter
        /// needs a matching entry here.
        /// </summary>
        Dictionary<int, string> exitCodeDictionary = new Dictionary<int, string>();

        public ExitCode()
        {
            // Zero stands for success until a setter runs.
            result = 0;
            exitCodeDictionary.Add(0, "The command was executed successfully.");
            exitCodeDictionary.Add(1, "There was an error switching modes.");
            exitCodeDictionary.Add(2, "The firmware image validation has failed.");
            exitCodeDictionary.Add(3, "There was an unspecified error during the update process.");
            exitCodeDictionary.Add(4, "The command is invalid.");
            exitCodeDictionary.Add(5, "The firmware image version could not be parsed from the file name.");
            exitCodeDictionary.Add(6, "The tool must be run in an administrator command prompt.");
            exitCodeDictionary.Add(7, "The firmware image connection protocol does not match the detected sensor hub connection protocol.");
            exitCodeDictionary.Add(8, "No sensor hub was detected");
            exitCodeDictionary.Add(9, "The command was not executed successfully");
            exitCodeDictionary.Add(10, "The firmware image processor type does not match the detected sensor hub processor type.");
            exitCodeDictionary.Add(11, "Devcon requires a restart to continue.");
            exitCodeDictionary.Add(12, "An error has occurred while erasing the FLASH.");
            exitCodeDictionary.Add(13, "An error has occurred while transferring the image to FLASH.");
            exitCodeDictionary.Add(14, "An error has occurred while verifying the image in FLASH.");
            exitCodeDictionary.Add(15, "The sensor hub version does not match the image version.");
            exitCodeDictionary.Add(16, "The update file does not exist.");
            exitCodeDictionary.Add(17, "The firmware image version is less than the current version.");
            exitCodeDictionary.Add(18, "The specified parameter is out of bounds.");
        }

        public int Result
        {
            get { return result; }
        }

        /// <summary>
        /// Stays true only while no setter has run, since every setter stores a nonzero value.
        /// </summary>
        public bool NoError
        {
            get { return result == 0; }
        }

        /// <summary>
        /// Setters overwrite rather than combine: calling SetDetectionError and then SetUpdateError
        /// leaves Result at 3.
        /// </summary>
        public void SetModeSwitchError()
        {
            result = 1;
        }

        public void SetImageValidationError()
        {
            result = 2;
        }

        public void SetUpdateError()
        {
            result = 3;
        }

        public void SetInvalidCommandError()
        {
            result = 4;
        }

        public void SetImageVersionParseError()
        {
            result = 5;
        }

        public void SetInsufficientPriviledgeError()
        {
            result = 6;
        }

        public void SetConnectionProtocolError()
        {
            result = 7;
        }

        public void SetDetectionError()
        {
            result = 8;
        }

        public void SetCommandFailureError()
        {
            result = 9;
        }
        
        public void SetProcessorError()
        {
            result = 10;
        }

        public void SetDevconError()
        {
            result = 11;
        }

        public void SetFirmwareEraseError()
        {
            result = 12;
        }

        public void SetFirmwareTransferError()
        {
            result = 13;
        }

        public void SetFirmwareVerificationError()
        {
            result = 14;
        }

        public void SetVersionMatchError()
        {
            result = 15;
        }

        public void SetFirmwareImageFileError()
        {
            result = 16;
        }

        public void SetImageVersionUpdateError()
        {
            result = 17;
        }

        public void SetOutOfBoundsError()
        {
            result = 18;
        }
        
        /// <summary>
        /// After SetDevconError, for example, this prints "Command completed with exit code:  11",
        /// then the Devcon restart message, then a blank line, and returns 11. It does not reset
        /// the code, so a second call prints the same output.
        /// </summary>
        public int ProcessExitCode()
        {
            Console.WriteLine("Command completed with exit code:  " + result.ToString());
            Console.WriteLine(exitCodeDictionary[result]);
            Console.WriteLine();

            return result;
        }
    }
}
