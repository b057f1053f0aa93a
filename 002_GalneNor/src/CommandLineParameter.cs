using System.ComponentModel;

namespace GalneNor
{
    /// <summary>
    /// Each Description holds the switch text that follows a main argument. Underlying values come
    /// from declaration order, so inserting a member renumbers every member after it.
    /// </summary>
    public enum CommandLineParameter
    {
        /// <summary>
        /// Must stay first so that the default value 0 means "unrecognised" and not an action.
        /// </summary>
        UnknownParameter,

        //  command-line action parameters
        [Description("-bootloader")]                        // BOOT_LOAD_MODE                               => BootloaderMode
        BootloaderMode,

        //  command-line action parameters
        [Description("-sensor")]                            // SENSOR_MODE                                  => SensorMode
        SensorMode,

        //  command-line action parameters
        [Description("-force")]                             // FORCE_UPDATE                                 => ForceCommand
        ForceCommand,

        //  command-line action parameters
        [Description("-set")]                               // SET_CAL                                      => SetCalibration
        SetCalibration,

        //  command-line action parameters
        [Description("-get")]                               // GET_CAL                                      => GetCalibration
        GetCalibration,

        //  command-line action parameters // Command-line default behavior is to create a file, so you use no_file to supress the file creation.
        [Description("-no_file")]                           // NOT_WRITING                                  => NoFileCreation
        NoFileCreation,                                     // no_file

        //  command-line action parameters
        [Description("-clear")]                             // CLEAR_CAL                                    => ClearCalibration
        ClearCalibration,                                   // clear

        //  command-line LID Detect Configuration action parameter
        [Description("-enable")]                            // ENABLE                                       => EnableFeature
        EnableFeature,                                      

        //  command-line LID Detect Configuration action parameter
        [Description("-disable")]                           // DISABLE                                      => DisableFeature
        DisableFeature,                                     

        //  command-line LID Detect Configuration action parameter
        [Description("-getstatus")]                         // GET_STATUS                                   => GetStatus
        GetStatus,                                          

        //  command-line action parameters 
        [Description("-offset")]                            // OFFSET_CAL                                   => PerformOffsetCalibration
        PerformOffsetCalibration,                           // /offset

        //  command-line action parameters //Accelerometer
        [Description("-orientation")]                       // ORIENTATION_CAL                              => PerformOrientationCalibration
        PerformOrientationCalibration,                      // /orientation

        //  command-line action parameters //Accelerometer
        [Description("-sensitivity")]                       // SENSITIVITY_CAL                              => PerformSensitivityCalibration
        PerformSensitivityCalibration,                      // /sensitivity

        //  command-line action parameters
        [Description("-auto")]                              // AUTO_CAL                                     => PerformAutoCalibration
        PerformAutoCalibration,                             // /auto

        //  command-line action parameters
        [Description("-dual")]                              // DUAL_CAL                                     => PerformDualSidedAccelerometerCalibration
        PerformDualSidedAccelerometerCalibration,           // /dual

        //  command-line action parameters //
        [Description("-set_reference_base")]                // SET_BASE                                     => SetMainSensorsInBase
        SetMainSensorsInBase,                               // /set_reference_base

        //  command-line action parameters //
        [Description("-set_reference_screen")]              // SET_SCREEN                                   => SetMainSensorsInScreen
        SetMainSensorsInScreen,                             // /set_reference_screen

        //  command-line action parameters //
        [Description("-get_reference")]                     // GET_REF                                      => GetMainSensorsReference
        GetMainSensorsReference,                            // /get_reference

        //  command-line LID Detect Configuration action parameter
        [Description("-set_angle")]                         // SET_ANGLE                                    => SetTransformationAngle
        SetTransformationAngle,                             

        //  command-line LID Detect Configuration action parameter
        [Description("-setth")]                             // SET_THRESHOLD                                => SetThreshold
        SetThreshold,                                       

        //  command-line LID Detect Configuration action parameter
        [Description("-getth")]                             // GET_THRESHOLD                                => GetThreshold
        GetThreshold,                                       

        //  command-line LID Detect Configuration action parameter
        [Description("-setd")]                              // SET_DURATION                                 => SetDuration
        SetDuration,                                        

        //  command-line LID Detect Configuration action parameter
        [Description("-getd")]                              // GET_DURATION                                 => GetDuration
        GetDuration,                                        

        //  command-line LID Detect Configuration action parameter
        [Description("-get_angle")]                         // GET_ANGLE                                    => GetTransformationAngle     
        GetTransformationAngle,                             

        //  command-line LID Detect Configuration action parameter
        [Description("-set_hysteresis")]                    // SET_HYSTERESIS                               => SetHysteresisValue                              
        SetHysteresisValue,                                 

        //  command-line LID Detect Configuration action parameter
        [Description("-get_hysteresis")]                    // GET_HYSTERESIS                               => GetHysteresisValue
        GetHysteresisValue,                                 

        //  command-line/SENSOR_CONFIG action parameter
        [Description("-interrupt")]                         // INTERRUPT                                    => InterruptSettingCalibration
        InterruptSettingCalibration,                        

        //  command-line action parameters //Gyroscope
        [Description("-clamp")]                             // GYRO_CLAMP_CAL                               => GyrometerClampSettingCalibration
        GyrometerClampSettingCalibration,                   // /clamp

        //  command-line action parameters //Gyroscope
        [Description("-lpf")]                               // GYRO_LPF_CAL                                 => GyrometerLpfSettingCalibration
        GyrometerLpfSettingCalibration,                     // /lpf

        //  command-line action parameters //Gyroscope
        [Description("-extended")]                          // EXTENDED_CAL                                 => PerformExtendedGyrometerCalibration
        PerformExtendedGyrometerCalibration,                // /extended

        //  command-line action parameters //Magnetometer
        [Description("-getnoise")]                          // GET_NOISE                                    => PerformMagnetometerNoiseCapture
        PerformMagnetometerNoiseCapture,                    // /getnoise

        //  command-line action parameters //Magnetometer
        [Description("-xy_cal")]                            // XY_CAL                                       => PerformMagnetometerXYCalibration
        PerformMagnetometerXYCalibration,                   // /xy_cal

        //  command-line action parameters //Magnetometer
        [Description("-z_cal")]                             // Z_CAL                                        => PerformMagnetometerZCalibration
        PerformMagnetometerZCalibration,                    // /z_cal

        //  command-line action parameters
        [Description("-slow")]                              // SLOW                                         => SetCalibrationSpeedAsSlow
        SetCalibrationSpeedAsSlow,                          // /slow

        //  command-line action parameters
        [Description("-medium")]                            // MEDIUM                                       => SetCalibrationSpeedAsMedium
        SetCalibrationSpeedAsMedium,                        // /medium

        //  command-line action parameters
        [Description("-fast")]                              // FAST                                         => SetCalibrationSpeedAsFast
        SetCalibrationSpeedAsFast,                          // /fast

        //  command-line action parameters
        [Description("-rgb")]                               // RGB_CAL	                                    => PerformRGBCalibration
        PerformRGBCalibration,

        //  command-line Speficier parameters
        [Description("-HID")]                               // -HID=<HID device Id>                         => SpecifyHardwareId
        SpecifyHardwareId,                                  

        //  command-line Speficier parameters
        [Description("-physical_sensor")]                   // PHYSICAL                                     => PhysicalSensor
        PhysicalSensor,                                     

        //  command-line Speficier parameters
        [Description("-hid_sensor")]                        // HID                                          => HidSensor
        HidSensor,                                          

        //  command-line Speficier parameters
        [Description("-primary_accelerometer")]             // ACC                                          => PrimaryAccelerometer
        PrimaryAccelerometer,                               

        //  command-line Speficier parameters
        [Description("-primary_gyrometer")]                 // GYRO                                         => PrimaryGyrometer
        PrimaryGyrometer,                                   

        //  command-line Speficier parameters
        [Description("-primary_magnetometer")]              // MAG                                          => PrimaryMagnetometer
        PrimaryMagnetometer,                                

        //  command-line Speficier parameters
        [Description("-secondary_accelerometer")]           // SEC_ACC                                      => SecondaryAccelerometer
        SecondaryAccelerometer,                             

        //  command-line Speficier parameters
        [Description("-barometer")]                         // BARO                                         => Barometer
        Barometer,                                          

        //  command-line Speficier parameters
        [Description("-light_sensor")]                      // ALS                                          => LightSensor
        LightSensor,                                        

        //  command-line Speficier parameters
        [Description("-proximity_sensor")]                  // PROX                                         => ProximitySensor
        ProximitySensor,                                    

        //  command-line/SENSOR_CONFIG parameter
        [Description("-hid_accelerometer")]                 // HID_ACC                                      => HidAccelerometer
        HidAccelerometer,                                   

        //  command-line/SENSOR_CONFIG parameter
        [Description("-hid_gyrometer")]                     // HID_GYRO                                     => HidGyrometer
        HidGyrometer,                                       

        //  command-line/SENSOR_CONFIG parameter
        [Description("-hid_compass")]                       // HID_MAG                                      => HidCompass
        HidCompass,                                         

        //  command-line/SENSOR_CONFIG parameter
        [Description("-hid_inclinometer")]                  // HID_INCLI                                    => HidInclinometer
        HidInclinometer,                                    

        //  command-line/SENSOR_CONFIG parameter
        [Description("-hid_orientation_sensor")]            // HID_ORI                                      => HidOrientationSensor
        HidOrientationSensor,                               

        //  command-line/SENSOR_CONFIG parameter
        [Description("-hid_barometer")]                     // HID_BARO                                     => HidBarometer
        HidBarometer,                                       

        //  command-line/SENSOR_CONFIG parameter
        [Description("-hid_light_sensor")]                  // HID_ALS                                      => HidLightSensor
        HidLightSensor,                                     

        //  command-line/SENSOR_CONFIG parameter
        [Description("-hid_proximity_sensor")]              // HID_PROX                                     => HidProximitySensor
        HidProximitySensor,                                 

        //  command-line action parameters //Accelerometer
        [Description("-sixd")]                              // SIXD_AXIS_CAL                                => PerformSixSidedAccelerometerCalibration
        PerformSixSidedAccelerometerCalibration,            // /sixd

        //  command-line action parameters //Accelerometer
        [Description("-original_convention")]               // ORIGINAL_CONVENTION                          => SetOriginalAxisConvention
        SetOriginalAxisConvention,                          // /original_convention

        //  command-line action parameters //Accelerometer
        [Description("-new_convention")]                    // NEW_CONVENTION                               => SetNewAxisConvention
        SetNewAxisConvention,                               // /new_convention

        //  command-line action parameters //Accelerometer
        [Description("-get_convention")]                    // GET_CONVENTION                               => GetCurrentAxisConvention
        GetCurrentAxisConvention,                           // /get_convention

        //  command-line action parameters //LightSensor
        [Description("-get_lux")]                           // GET_LUX                                      => GetAlsLuxThreshold
        GetAlsLuxThreshold,

        //  command-line action parameters //LightSensor
        [Description("-set_lux")]                           // SET_LUX                                      => SetAlsLuxThreshold
        SetAlsLuxThreshold,

        //  command-line action parameters
        [Description("-ds")]                                // DYNAMIC_SCALING   	                        => DynamicScaling
        DynamicScaling
    }
}
