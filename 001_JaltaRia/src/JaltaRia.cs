using System;
using System.Management;
using Microsoft.WindowsAPICodePack.Sensors;
using SM = Microsoft.WindowsAPICodePack.Sensors; // add alias to distinguish between our Sensor class and the built in Sensor class

namespace JaltaRia
{
	/// <summary>
	/// Sensor Data Event Handler and Event Data Class. This tells the app when
	/// changed data is comming from the sensor driver interface
	/// </summary>
	public delegate void UpdateEventHandler(Object sender, UpdateEventArgs e);

}
