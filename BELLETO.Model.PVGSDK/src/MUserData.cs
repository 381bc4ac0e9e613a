/*
 * Holds the favorites tree for JSON storage and passes its changes upward. The constructor creates
 * an empty MFavorites and subscribes to its Update event, so each raised change calls
 * Parent.AddUserData. Parent and Server are excluded from JSON, and Parent must be set before any
 * change is raised.
 */
using System;
using BELLETO.Model.ISDK;
using Newtonsoft.Json;

namespace BELLETO.Model.PVGSDK
{
    public  class MUserData : MIUserData
    {
        private MIFavorites _favorister;
        private MIUserDataAssist _parent;
        private MIServer _server;

        public MUserData()
        {
            Favorister = new MFavorites();
            Favorister.Update+= new Action(Favorister_Update);
        }

        void Favorister_Update()
        {
            Parent.AddUserData();
        }
        [JsonProperty(ItemTypeNameHandling = TypeNameHandling.Objects)]
        [JsonConverter(typeof (MIFavoritesConverter))]
        public MIFavorites Favorister
        {
            get { return _favorister; }
            set { _favorister = value; }
        }
        [JsonIgnore]
        public MIUserDataAssist Parent
        {
            get { return _parent; }
            set { _parent = value; }
        }
        [JsonIgnore]
        public MIServer Server
        {
            get { return _server; }
            set { _server = value; }
        }

    }
}
