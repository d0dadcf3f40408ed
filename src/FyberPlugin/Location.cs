/*
 * Holds a longitude and a latitude as two doubles.
 */
namespace FyberPlugin
{
    public class Location
    {
		public double Long { get; set;}

		public double Lat { get; set;}
    }
}
