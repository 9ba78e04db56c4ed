/*
 * Holds the settings of one wall connection: input, row and column counts, the CBD settings,
 * NetIP/NetPort, ComName/ComRate, a color string and its layouts. It is serialized to XML, with
 * the layouts written as LayoutModel items under a "Layouts" element. The copy constructor copies
 * every property and gives the copy its own Layouts list.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using LandaLix.Models;

namespace LandaLix
{
	public class WallConnectionData
	{
		public string Name { get; set; }

		public int InputsCount { get; set; }
		public int RowsCount { get; set; }
		public int ColumnsCount { get; set; }

		public bool CBDModeActive { get; set; }
		public int CBDCardsCount { get; set; }
		public int CBDCardIndex { get; set; }
		public int CBDInputIndex { get; set; }

		public string NetIP { get; set; }
		public int NetPort { get; set; }

		public string ComName { get; set; }
		public int ComRate { get; set; }

		public string BrushColor { get; set; }

		[XmlArray("Layouts")]
		[XmlArrayItem("LayoutModel")]
		public List<LayoutModel> Layouts { get; set; }

	    public WallConnectionData()
	    {
	        // Starts with an empty list, so Layouts is not null on a newly built object.
	        this.Layouts = new List<LayoutModel>();
	    }

	    public WallConnectionData(WallConnectionData wallData)
	    {
	        this.Name = wallData.Name;
	        this.InputsCount = wallData.InputsCount;
	        this.ColumnsCount = wallData.ColumnsCount;
	        this.RowsCount = wallData.RowsCount;
	        this.CBDModeActive = wallData.CBDModeActive;
	        this.CBDCardsCount = wallData.CBDCardsCount;
	        this.CBDCardIndex = wallData.CBDCardIndex ;
	        this.CBDInputIndex = wallData.CBDInputIndex;
	        this.NetIP = wallData.NetIP;
	        this.NetPort = wallData.NetPort;
	        this.ComName = wallData.ComName;
	        this.ComRate = wallData.ComRate;
	        this.BrushColor = wallData.BrushColor;
	        // A new list holding the same items, so adding or removing layouts on the copy leaves
	        // the source's list unchanged.
	        this.Layouts = new List<LayoutModel>(wallData.Layouts);
	    }
	}
}
