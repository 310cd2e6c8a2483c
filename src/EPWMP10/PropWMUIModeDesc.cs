/*
 * Describes the UI mode property to the property editor: a fixed table of five named modes, 0 to
 * 4, used to look up a name, check a value and find a drop-down position. The table is static and
 * built once, and PropWMUIMode calls IsValidValue and ToString here, so both classes share the
 * same list.
 */
using System;

namespace EPWMP10
{
	/// <summary>
	///  WMUIMode Description 
	/// </summary>
	public class PropWMUIModeDesc : EPControl.clsPropertyDesc, System.ICloneable
	{
		private static EPControl.stPropertySelection[] selects;

		static PropWMUIModeDesc() {
         // Each entry's Value equals its index, so a mode number is also its position in the list.
         selects = new EPControl.stPropertySelection[5];
         selects[0].sName  = "Invisible";
         selects[0].Value  = 0;
         selects[1].sName  = "No controls";
         selects[1].Value  = 1;
         selects[2].sName  = "Basic controls";
         selects[2].Value  = 2;
         selects[3].sName  = "Full controls";
         selects[3].Value  = 3;
         selects[4].sName  = "Use skin";
         selects[4].Value  = 4;
      }

		/// <summary>
		/// An unlisted number, for example 9, matches no entry and falls through to "full".
		/// </summary>
		public static string ToString( object v ) {
			int x = PropWMUIMode.ToWMUIMode(v);

         for( int i = 0; i < selects.Length; i++ ) {
            if( x == (int)selects[i].Value ) {
               return selects[i].sName;
            }
         }

         return "full";
      }

	   object System.ICloneable.Clone()
	   {
		   return this.Clone2();
	   }

	   /// <summary>
	   /// 初期化用
	   /// </summary>
	   protected override void clsInit()
	   {
		   // A fresh description starts with a PropWMUIMode holding the default 3.
		   objProperty = new PropWMUIMode();
	   }
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public PropWMUIModeDesc() {
		}

		/// <summary>
		/// コンストラクタ（objProperty以外）
		/// </summary>
		public PropWMUIModeDesc(int idx, bool common, object sample) : base(idx, common, sample) {
		}

      public static bool IsValidValue( object x ) {
         // A conversion failure is caught and leaves bRet false: "2" converts to 2 and is valid,
         // while "abc" throws and 7 matches nothing, so both return false.
         if( x == null ) return false;

         bool bRet = false;
         try{
            int val = System.Convert.ToInt32(x);

            for( int i = 0; i < selects.Length; i++ ) {
               if( (int)selects[i].Value == val ) {
                  bRet = true;
                  break;
               }
            }
         } catch( Exception ) {
         }
         return bRet;
      }

		/// <summary>
		/// コンボボックスでの選択位置を求めます。
		/// </summary>
		/// <returns>該当がない場合のSelectIndex</returns>
		public override int SelectIndex() {
			// A null value becomes 3 and selects index 3; a stored value outside 0 to 4 gives -1.
			int x = PropWMUIMode.ToWMUIMode(objProperty.getValue());

         for( int i = 0; i < selects.Length; i++ ) {
            if( (int)selects[i].Value == x ) {
               return i;
            }
         }

         return -1;
      }//SelectIndex()

		/// <summary>
		/// プロパティエディタ表示時のドロップダウン選択肢を求めます。
		/// </summary>
		/// <returns>文字列の配列</returns>
		public override EPControl.stPropertySelection[] GetSelectionList() {
         // This returns the static array itself, so changing its entries changes the list for
         // every instance.
         return selects;
      }//GetSelectionList()

		/// <summary>
		/// preview can edit in place 
		/// </summary>
      public override bool allowInPlaceEditing() {
			return false;
      }

		/// <summary>
		/// プロパティエディタ表示時の文字列を求めます。
		/// </summary>
		/// <returns>文字列</returns>
		public override string ToDispString() {
         return ToString( objProperty.getCoreValue() );
      }

   }//class PropWMUIModeDesc

}//namespace EPWMP10
