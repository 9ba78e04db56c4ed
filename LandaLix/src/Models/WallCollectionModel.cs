/*
 * Keeps every wall connection it creates in a plain list, and exposes an observable snapshot of
 * those whose IsActive is true. AddWallConnection builds the model, which tries to connect its
 * channels, then stores and returns it. ActiveItems changes only when UpdateConnections rebuilds
 * it, so that call is needed after IsActive changes. RemoveWall disposes a connection, rebuilds
 * the snapshot and raises ConnectionClosed. The lookups by network address or serial port name
 * search only the active snapshot.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Size = System.Drawing.Size;

namespace LandaLix.Models
{
    // collection of wall connections
    public class WallCollectionModel : BaseViewModel
    {
        /// <summary>
        /// Holds the latest snapshot from UpdateConnections; it is not updated when Items or an
        /// item's IsActive changes.
        /// </summary>
        private ObservableCollection<WallConnectionModel> activeItems;

        // all connections
        public List<WallConnectionModel> Items { get; set; }

        // active connections
        public ObservableCollection<WallConnectionModel> ActiveItems
        {
            get { return activeItems; }
            set
            {
                if(activeItems != value)
                {
                    activeItems = value;
                    NotifyPropertyChanged("ActiveItems");
                }
            }
        }

        //collection closed delegate
        public Action ConnectionClosed { get; set; }

        // constructor
        public WallCollectionModel()
        {
            // Both collections start empty, so HasConnections returns false until a snapshot
            // contains an active item.
            Items = new List<WallConnectionModel>();
            ActiveItems = new ObservableCollection<WallConnectionModel>();
        }

        // clears collection
        public void Clear()
        {
            // Empties only the full list; ActiveItems keeps its last snapshot until
            // UpdateConnections runs.
            Items.Clear();
        }

        // add wall connection to collection
        public WallConnectionModel AddWallConnection(Size wallSize, double viewWidth, double viewHeight, WallConnectionData wallData)
        {
            this.Items.Add(item: new WallConnectionModel(wallSize, viewWidth, viewHeight, wallData));
            // Add appends, so Last() is the model just created.
            return this.Items.Last();
        }

        // add wall connection to collection
        public WallConnectionModel AddWallConnection(Size wallSize, double viewWidth, double viewHeight, int inputsCount, int columnsCount, int rowsCount, int cbdCardIndex, int cbdInputIndex, string name, string netAddress, int netPort, string comName, int comRate)
        {
            this.Items.Add(item: new WallConnectionModel(wallSize, viewWidth, viewHeight, inputsCount, columnsCount, rowsCount, cbdCardIndex, cbdInputIndex, name, netAddress, netPort, comName, comRate));
            return this.Items.Last();
        }

        // remove wall connection from collection
        public void RemoveWall(WallConnectionModel wallConnection)
        {
            // Dispose clears the connection's IsActive, so the rebuild below leaves it out of
            // ActiveItems; the object itself stays in Items.
            wallConnection.Dispose();
            UpdateConnections();
            // The callback is optional, and it runs after the snapshot is rebuilt, so listeners
            // already see the updated ActiveItems.
            if (ConnectionClosed != null)
            {
                ConnectionClosed();
            }

        }

        // update active connections
        public void UpdateConnections()
        {
            // Each call creates a new collection instance, so the setter raises "ActiveItems" and
            // bound views rebind, instead of receiving item-level add or remove events.
            ActiveItems = new ObservableCollection<WallConnectionModel>(Items.Where((WallConnectionModel item) => { return item.IsActive == true; }));
        }

        // returns true when contains active connections
        public bool HasConnections()
        {
            // Counts the active snapshot, not the full Items list.
            return ActiveItems.Count > 0;
        }

        // find wall connection by network ip address
        public WallConnectionModel FindWallConnectionByNetAddress(string netIP)
        {
            // Uses exact string comparison, and the first match wins; it returns null when no
            // active connection has that address.
            return ActiveItems.Where((WallConnectionModel item) => { return item.WallData.NetIP == netIP; }).FirstOrDefault();
        }

        // find wall connection by com port name
        public WallConnectionModel FindWallConnectionByComName(string comName)
        {
            // Works the same way as the address lookup, but matches on the serial port name stored
            // in WallData.
            return ActiveItems.Where((WallConnectionModel item) => { return item.WallData.ComName == comName; }).FirstOrDefault();
        }

    }
}
