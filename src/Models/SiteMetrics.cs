/*
 * Defines the result containers a site fills: integer floor areas by use with a change-notifying
 * Total, ratios, distances, counts and parking figures. Three Reset methods zero every public
 * property by reflection, and AreaProperties reaches a use bucket through the name of a
 * UseCategory value.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Linq;
using System.ComponentModel;

namespace UDTools.Models
{
    /// <summary>
    /// Only Total raises PropertyChanged; the other buckets are plain auto-properties.
    /// </summary>
    public class AreaProperties : INotifyPropertyChanged
    {
        public int Residential { get; set; }
        public int CommunityFacility { get; set; }
        public int HouseOfWorship { get; set; }
        public int MedicalOffice { get; set; }
        public int School { get; set; }
        public int CommunityFacilityOther { get; set; }
        public int Commercial { get; set; }
        public int AutoRelated { get; set; }
        public int DestinationRetail { get; set; }
        public int Hotel { get; set; }
        public int LifeSciences { get; set; }
        public int LocalRetail { get; set; }
        public int Office { get; set; }
        public int Supermarket { get; set; }
        public int CommercialOther { get; set; }
        public int Manufacturing { get; set; }
        public int Industrial { get; set; }
        public int SelfStorage { get; set; }
        public int Warehouse { get; set; }
        public int ManufacturingOther { get; set; }
        public int Parking { get; set; }
        public int Loading { get; set; }
        public int BikeParking { get; set; }
        
        private int _Total;
        public int Total { 
            get { return _Total; }
            set
            {
                SetPropertyField(nameof(Total), ref _Total, value);
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The UseCategory member's name must equal a property name; otherwise GetProperty returns
        /// null and GetValue throws NullReferenceException.
        /// </summary>
        public int GetByUseCategory(UseCategory category)
        {
            string cat = category.ToString();
            return (int)this.GetType().GetProperty(cat).GetValue(this);
        }

        // used on GFA
        public void Subtract(int amount, UseCategory category)
        {
            // Lowers the named bucket and Total by the same amount without clamping: Residential
            // 5000 with Total 8000, minus 1000, leaves 4000 and 7000.
            string cat = category.ToString();
            var p = this.GetType().GetProperty(cat);
            int newVal = GetByUseCategory(category) - amount;

            p.SetValue(this, newVal);
            Total -= amount;
        }

        public void Reset()
        {
            // Every property here is an int, so a boxed 0 fits each one; Total goes through its
            // setter and notifies when it was non-zero.
            var props = GetType().GetProperties();
            foreach (var p in props) p.SetValue(this, 0);
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected void SetPropertyField<T>(string propertyName, ref T field, T newValue)
        {
            // Notifies only on an actual change, so setting an equal value raises nothing.
            if (!System.Collections.Generic.EqualityComparer<T>.Default.Equals(field, newValue))
            {
                field = newValue;
                OnPropertyChanged(propertyName);
            }
        }

        public void ApplyTotal()
        {
            // Sums only the four major uses; detail, parking, loading and bike parking areas stay
            // out.
            Total = Residential + CommunityFacility + Commercial + Manufacturing;
        }


        public void ApplyAvailableTotal()
        {
            // Uses the largest single major use instead of the sum: 3000, 0, 5000 and 0 give 5000.
            Total = new List<int>() { Residential, CommunityFacility, Commercial, Manufacturing }.Max();
        }


    }

    /// <summary>
    /// Site fills these with each major use's ZFA divided by the zoning lot area, plus their sum.
    /// </summary>
    public class RatioProperties
    {
        public double Residential { get; set; }
        public double CommunityFacility { get; set; }
        public double Commercial { get; set; }
        public double Manufacturing { get; set; }
        public double Total { get; set; }
    }

    public class DistanceProperties
    {
        public double HeightFromBasePlane { get; set; }
        public double BasePlaneElevation { get; set; }
        public double Frontage { get; set; }

        public void Reset()
        {
            var props = GetType().GetProperties();
            foreach (var p in props) p.SetValue(this, 0);
        }
    }

    /// <summary>
    /// Holds the lot count and the whole-number unit and room counts that Site gets from integer
    /// division.
    /// </summary>
    public class CountProperties
    {
        public int Lots { get; set; }
        public int ResidentialUnits { get; set; }
        public int HotelRooms { get; set; }
    }

    /// <summary>
    /// Shared by the car parking, loading and bike parking requirements; Area is the total spaces
    /// times a per-space area.
    /// </summary>
    public class ParkingProperties
    {
        public int SpacesResidential { get; set; }
        public int SpacesCommunityFacility { get; set; }
        public int SpacesCommercial { get; set; }
        public int SpacesManufacturing { get; set; }
        public int SpacesTotal { get; set; }
        public int Area { get; set; }
        public void Reset()
        {
            var props = GetType().GetProperties();
            // Clears spaces and area together, so a cleared requirement reports no spaces at all.
            foreach (var p in props) p.SetValue(this, 0);
        }
    }
}
