/*
 * Hosts the service until a console line is read, with endpoints from the application
 * configuration. A failure's message is written to report.txt in the working directory.
 */
using System;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Description;


namespace LandaLixService
{

	class Program
	{
		static void Main(string[] args)
		{
			try
			{
				ServiceHost serviceHost = new ServiceHost(typeof(global::LandaLixService.LandaLixService));
				serviceHost.Open();
				Console.ReadLine();
				serviceHost.Close();
			} catch (Exception exp)
			{
				StreamWriter sw = new StreamWriter("report.txt");
				sw.WriteLine(exp.Message);
				sw.Close();
			}
		}
	}
}
