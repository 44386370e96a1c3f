/*
 * Program.cs
 */
using System.ServiceProcess;

namespace PelraRo
{
    static class Program
    {
        /// <summary>
        /// Dr. Power main program entrance.
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] 
			{ 
				new ServiceDrPower() 
			};
            // Blocks until the service control manager stops every service in this process.
            ServiceBase.Run(ServicesToRun);
        }
    }
}
