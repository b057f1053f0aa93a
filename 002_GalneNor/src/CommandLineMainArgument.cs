using System.ComponentModel;

namespace GalneNor
{
    /// <summary>
    /// Each Description holds the command-line switch text for its member. UnknownMainArgument is
    /// the default value 0, kept for input that matches no switch.
    /// </summary>
    public enum CommandLineMainArgument
    {
        /// <summary>
        /// Must stay first so that an unset or default value means "unknown" and not a real
        /// command.
        /// </summary>
        UnknownMainArgument,

        //  command-line default action
        [Description("/help")]                              // HELP ABOUT                               => DisplayHelpMenu
        DisplayHelpMenu,

        //  command-line stand-alone command
        [Description("/getinfo")]                           // ALL_INFO                                 => GetSensorHubInformation
        GetSensorHubInformation,                                
        
        //  command-line stand-alone command
        [Description("/setmode")]                          // WAKE_UP                                   => SetSensorHubMode
        SetSensorHubMode,                                   
        
        //  command-line stand-alone command
        [Description("/update")]                             // UPDATE                                   => UpdateFirmware
        UpdateFirmware,                                     
        
        //  command-line stand-alone command
        [Description("/getsensors")]                         // GET_SENSORS                              => GetSensorList
        GetSensorList,                                      
        
        //  command-line stand-alone command
        [Description("/acc_cal")]                            // CALIBRATE ACC                            => CalibrateAccelerometer
        CalibrateAccelerometer,                             

        //  command-line stand-alone command
        [Description("/sacc_cal")]                            // CALIBRATE SEC_ACC                        => CalibrateSecondaryAccelerometer
        CalibrateSecondaryAccelerometer,                    

        //  command-line stand-alone command
        [Description("/gyro_cal")]                           // CALIBRATE GYRO                           => CalibrateGyrometer
        CalibrateGyrometer,                                 

        //  command-line stand-alone command
        [Description("/mag_cal")]                            // CALIBRATE MAG                            => CalibrateMagnetometer
        CalibrateMagnetometer,                              

        //  command-line stand-alone command
        [Description("/als_cal")]                            // CALIBRATE ALS                            => CalibrateLightSensor
        CalibrateLightSensor,                               

        //  command-line stand-alone command
        [Description("/baro_cal")]                           //CALIBRATE BARO                            => CalibrateBarometer
        CalibrateBarometer,                                 

        //  command-line stand-alone command
        [Description("/angle_cal")]                          // CALIBRATE ANGLE                          => CalibrateLidAngle
        CalibrateLidAngle,                                  

        //  command-line stand-alone command
        [Description("/lid_detect")]                        // CALIBRATE LID_DETECT                      => CalibrateLidDetection
        CalibrateLidDetection,                              

        //  command-line stand-alone command
        [Description("/bookmode")]                          // CALIBRATE BOOK_MODE                       => CalibrateBookMode
        CalibrateBookMode,                                  

        //  command-line stand-alone command
        [Description("/stm")]                               // STM                                      => GenerateUefiUpdateFile
        GenerateUefiUpdateFile,

        //  command-line stand-alone command
        [Description("/hide")]                              // HIDE                                     => HideSensor
        HideSensor,

        //  command-line stand-alone command
        [Description("/unhide")]                              // UNHIDE                                 => UnHideSensor
        UnHideSensor                                        
    }
}
