/*
 * Stores the player UI mode as an integer in the base property's oValue, with 3 as the default for
 * a new or null value. Values are checked against PropWMUIModeDesc's selection table before being
 * stored, and that class also supplies the display text.
 */
using System;
using System.Runtime.Serialization;

namespace EPWMP10
{
	/// <summary>
	/// WMUIMode property
	/// </summary>
	[Serializable()]
   public class PropWMUIMode : EPControl.clsProperty, ISerializable, System.ICloneable
   {
		public static int ToWMUIMode( object p ) {
			// Null maps to 3, the "Full controls" entry in PropWMUIModeDesc; any other input is
			// converted by clsProperty.ToInt.
			if( p == null ) return 3;
			return EPControl.clsProperty.ToInt(p);
		}

      // コンストラクタ
		public PropWMUIMode() {
			this.oValue = 3;
		}

      // コンストラクタ(Publish.NameのみExpression可能)
      public PropWMUIMode(object p) {
      	this.oValue = PropWMUIMode.ToWMUIMode(p);
      }

	   object System.ICloneable.Clone()
	   {
		   return this.Clone2();
	   }

      public override void GetObjectData( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context )
	   {
         // Serialize
         info.AddValue( "u", PropWMUIMode.ToWMUIMode(this.oValue) );
	   }

      protected PropWMUIMode( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context )
	   {
         oValue = PropWMUIMode.ToWMUIMode(info.GetString("u"));
	   }


      // Pls override
      public override bool setProperty( object oVal ) {
         // Only the values 0 to 4 in PropWMUIModeDesc's table pass; anything else returns false
         // and leaves oValue unchanged.
         if( PropWMUIModeDesc.IsValidValue( oVal ) ) {
			   oValue = PropWMUIMode.ToWMUIMode(oVal);
            return true;
         }
         return false;
      }

      // PlZ override
      public override object getCoreValue()
      {
        return oValue;
      }

      public override string ToString() {
         return ToDispString();
      }

      public override string ToDispString() {
         return PropWMUIModeDesc.ToString( oValue );
      }

   }//class PropWMUIMode

}//namespace EPWMP10
