using System.Windows;

namespace LandaLix
{
	public partial class App : System.Windows.Application
	{
	}
}
