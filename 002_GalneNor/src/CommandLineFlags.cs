/*
 * Holds one switch per command-line option, covering calibration, status, firmware update, angle,
 * hysteresis and sensor placement, along with a firmware image name and an integer angle. Every
 * field is public and mutable, and the constructor sets each one to false, empty or zero, so a new
 * instance starts with every option off.
 */
namespace GalneNor
{
    public class CommandLineFlags
    {
        public bool Offset;
        public bool Orientation;
        public bool Sensitivity;
        public bool SetCalibration;
        public bool GetCalibration;
        public bool ClearCalibration;
        public bool NoFileCreation;
        public bool GetStatus;
        public bool AutoCalibration;
        public bool DualSidedAccelerometerCalibration;
        public bool ExtendedGyrometerCalibration;
        public bool GetMagnetometerNoise;
        public bool XYCalibration;
        public bool ZCalibration;
        public bool FastCalibration;
        public bool MediumCalibration;
        public bool SlowCalibration;
        public bool Bootloader;
        public bool Debug;
        public bool Sensor;
        public bool ForceUpdate;
        public string FirmwareImageName;
        public bool SetAngle;
        public bool GetAngle;
        public bool SetHysteresis;
        public bool GetHysteresis;
        public bool SetSensorsInScreen;
        public bool SetSensorsInBase;
        /// <summary>
        /// Angle is the only numeric value in this class, and it starts at 0.
        /// </summary>
        public int Angle;
        /// <summary>
        /// Enable and Disable are separate fields, and nothing in this class stops both from being
        /// set at once.
        /// </summary>
        public bool Enable;
        public bool Disable;

        /// <summary>
        /// Most of these assignments repeat the defaults the runtime already gives fields. The
        /// exception is FirmwareImageName, which gets an empty string instead of null, so it can be
        /// read before any name is assigned.
        /// </summary>
        public CommandLineFlags() 
        {
            SetCalibration = false;
            GetCalibration = false;
            NoFileCreation = false;
            ClearCalibration = false;
            GetStatus = false;
            AutoCalibration = false;
            DualSidedAccelerometerCalibration = false;
            ExtendedGyrometerCalibration = false;
            Orientation = false;
            Offset = false;
            Sensitivity = false;
            GetMagnetometerNoise = false;
            XYCalibration = false;
            ZCalibration = false;
            FastCalibration = false;
            MediumCalibration = false;
            SlowCalibration = false;
            Bootloader = false;
            Debug = false;
            Sensor = false;
            ForceUpdate = false;
            FirmwareImageName = "";
            SetAngle = false;
            GetAngle = false;
            SetHysteresis = false;
            GetHysteresis = false;
            SetSensorsInScreen = false;
            SetSensorsInBase = false;
            Angle = 0;
            Enable = false;
            Disable = false;
        }
    }
}
