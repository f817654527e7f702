/*
 * A plain settings object of default areas per hotel room, residential unit, parking, loading and
 * bike space, three ZFA factors and one boolean flag; the plug-in creates one instance.
 */
namespace UDTools
{
	public class CalcAssumptions
	{
        public int HOTELROOMAREA = 400;
		public int RESIDENTIALUNITAREA = 850;
		public int PARKINGSPACEAREA = 300;
		public int LOADINGSPACEAREA = 1500;
		public int BIKEPARKINGSPACEAREA = 15;
        public double ZFAFACTORGROUND = 0.87;
        public double ZFAFACTORCOMMERCIAL = 0.89;
        public double ZFAFACTORRESIDENTIAL = 0.87;
        public bool TREATGENERALSERVICEASCOMMERCIAL = true;
    }
}
