/*
 * Moves this object up or down once, by an offset picked for the screen's aspect ratio. Awake
 * copies the inspector list into a lookup table. Start then matches the screen to a supported
 * ratio and adds that ratio's offset to the local Y. Start relies on Awake having built the table
 * first.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections.Generic;

namespace UI
{
	public class UIAspectAdjuster : MonoBehaviour
	{
		public AspectPosYAdjustData[] AdjustSettings;
		Dictionary< eAspectRatio, float > adjustDataTable;

		public static float GetAspectRatio( eAspectRatio inRatio )
		{
			switch ( inRatio )
			{
				case eAspectRatio.ratio16_9: return 16f / 9f;
				case eAspectRatio.ratio16_10:  return 16f / 10f;
				case eAspectRatio.ratio4_3: return 4f / 3f;
			}
			// Unknown and any other value fall through to 1, a square ratio, which lies far from
			// all three supported ratios.
			return 1f;
		}

		public static eAspectRatio GetAspectRatio()
		{
			// スクリーンのアスペクト比を計算する
			float screenRatio = ( float ) Screen.width / ( float ) Screen.height;

			float diff = 0f;

			// Casting each index straight to eAspectRatio works only while the enum's values run
			// from 0 upward without gaps.
			for (int i = 0; i < System.Enum.GetNames(typeof(eAspectRatio)).Length; i++) {
				eAspectRatio ratio = (eAspectRatio)i;
				if (ratio == eAspectRatio.Unknown ) continue;
				
				diff = Mathf.Abs(screenRatio - GetAspectRatio (ratio) );
				// The first ratio within 0.05 wins. For example, 1920x1080 gives 1.778, an exact
				// 16:9 match, and 1920x1200 gives 1.6 for 16:10. The supported ratios are at least
				// 0.17 apart, so no two can both match.
				if (diff < 0.05f) {
					return ratio;
				}
			}

			return eAspectRatio.Unknown;
		}

		float GetAdjustValue( eAspectRatio inRatio )
		{
			if ( adjustDataTable.ContainsKey( inRatio ) )
			{
				return this.adjustDataTable[ inRatio ];
			}

			return 0f;
		}

		void Adjust( eAspectRatio inRatio )
		{
			if ( !adjustDataTable.ContainsKey( inRatio ) )
			{
				return;
			}

			Vector3 pos = this.transform.localPosition;
			// The offset is added to the current position rather than assigned, so each call moves
			// the object again; only Start calls this, which keeps it to one shift.
			pos.y += GetAdjustValue( inRatio );
			this.transform.localPosition = pos;
		}

		void BuildData()
		{
			if ( null == this.adjustDataTable )
			{
				this.adjustDataTable = new Dictionary< eAspectRatio, float >();
			}

			for (int i = 0; i < AdjustSettings.Length; ++i) 
			{
				// Dictionary.Add throws if two AdjustSettings entries share the same AspectRatio,
				// so each ratio may appear only once.
				this.adjustDataTable.Add( this.AdjustSettings[ i ].AspectRatio, this.AdjustSettings[ i ].AddPosYValue );	
			}
		}

		void Awake()
		{
			BuildData();
		}

		void Start()
		{
			Adjust( GetAspectRatio() );
		}
	}
}
