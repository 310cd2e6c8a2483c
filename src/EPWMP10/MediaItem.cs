/*
 * Holds one media entry as five strings: file path, title, artist, genre and duration. An item is
 * built from one delimited string, saved and restored through custom serialization under
 * one-letter keys, and copied field by field by Clone. The Delete flag is not written by
 * GetObjectData and not copied by Clone, so restored or cloned items start with it false.
 */
using System;
using System.Data;
using System.Runtime.Serialization;

namespace EPWMP10
{
    [Serializable()]
    public class MediaItem : ISerializable, System.ICloneable
    {
		public string MediaFile = "";
		public string Title = "";
		public string Artist = "";
		public string Genre = "";
		public string Duration = ""; 
		public bool Delete = false;

		public MediaItem( string sCurrent )
		{
			// Each call gets sCurrent by ref with the "~!~" separator, so the fields are read in
			// this fixed order; reordering these lines would shift values into the wrong fields.
			this.MediaFile = WMP10.popString( ref sCurrent, "~!~" );
			this.Title	= WMP10.popString( ref sCurrent, "~!~" );
			this.Artist	= WMP10.popString( ref sCurrent, "~!~" );
			this.Genre	= WMP10.popString( ref sCurrent, "~!~" );
			this.Duration = WMP10.popString( ref sCurrent, "~!~" );
		}

      public override string ToString() {
		   return MediaFile;
      }

     //Implement this method to serialize data. The method is called 
     //on serialization.
     public void GetObjectData(SerializationInfo info, 
                                      StreamingContext context) 
     {
         // These keys must match the ones read in the deserializing constructor below.
         info.AddValue("m", MediaFile);
         info.AddValue("t", Title);
         info.AddValue("a", Artist);
         info.AddValue("g", Genre);
         info.AddValue("d", Duration);
     }


     //The special constructor is used to deserialize values.
     protected MediaItem(SerializationInfo info, 
                                    StreamingContext context) {
         MediaFile = info.GetString("m");
         Title = info.GetString("t");
         Artist = info.GetString("a");
         Genre = info.GetString("g");
         Duration = info.GetString("d");
     }

     public object Clone() 
     {
         // Whatever the string constructor parses is overwritten by the five assignments that
         // follow.
         MediaItem copy = new MediaItem("");
         copy.MediaFile = this.MediaFile;
         copy.Title = this.Title;
         copy.Artist = this.Artist;
         copy.Genre = this.Genre;
         copy.Duration = this.Duration;

		   return copy;
     }
   }
}
