/*
 * Draws an outline behind a TextMesh by stacking eight recoloured copies of it as child objects,
 * each nudged one step in a different direction. Awake caches the host TextMesh and MeshRenderer.
 * Start then builds every copy through Outline.Initialize, UpdatePosition and UpdateText, so those
 * calls rely on Awake having run first. Later text changes reach the copies through UpdateText,
 * which the SetOutlineText extension calls and which does nothing until Start has run.
 */
using UnityEngine;


namespace ObvaTro
{
	[RequireComponent(typeof(TextMesh))]
	public class TextMeshOutline : MonoBehaviour
	{
		[System.Serializable]
		public struct Outline
		{
			[SerializeField]
			private	Vector3		m_offset;

			private Transform   m_transform;
			private TextMesh	m_txtMesh;
			private MeshRenderer  m_meshRenderer;


			//	초기화
			public Outline( Vector3 offset )
			{
				m_offset		= offset;

				m_transform		= null;
				m_txtMesh		= null;
				m_meshRenderer	= null;
			}


			/// <summary>
			/// Creates the child GameObject under the host with identity local scale and rotation,
			/// so the copy matches the host's size and facing, and gives it the shared outline
			/// material with shadows off.
			/// </summary>
			public void Initialize( Transform transParent, Material material )
			{
				GameObject outlineObject = new GameObject ("outline", typeof(TextMesh));
				m_transform		= outlineObject.transform;
				m_transform.SetParent( transParent );
				m_transform.localScale = Vector3.one;
				m_transform.localRotation = Quaternion.identity;

				m_txtMesh				= outlineObject.GetComponent<TextMesh>();
				m_meshRenderer			= outlineObject.GetComponent<MeshRenderer>();
				m_meshRenderer.material	= material;
				m_meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
				m_meshRenderer.receiveShadows = false;
				m_meshRenderer.sortingLayerID = m_meshRenderer.sortingLayerID;
				m_meshRenderer.sortingLayerName = m_meshRenderer.sortingLayerName;
			}


			/// <summary>
			/// Scales the unit direction by the pixel size; for example (1, -1) with 0.02 gives
			/// local (0.02, -0.02, 0.05), and the fixed 0.05 on z separates the copy from the host
			/// text.
			/// </summary>
			public void UpdatePosition( float fPixelSize )
			{
				var offset			= m_offset * fPixelSize;
				m_transform.localPosition	= new Vector3( offset.x, offset.y, 0.05f );
			}


			/// <summary>
			/// Copies every setting that affects glyph shape or placement so the copy lines up with
			/// the original, but applies its own colour.
			/// </summary>
			public void UpdateText( TextMesh txtOriginal, Color outlineColor )
			{
				if( txtOriginal == null ) return;

				m_txtMesh.color 	= outlineColor;
			
				m_txtMesh.text		= txtOriginal.text;
				m_txtMesh.alignment	= txtOriginal.alignment;
				m_txtMesh.anchor	= txtOriginal.anchor;
				m_txtMesh.characterSize = txtOriginal.characterSize;
				m_txtMesh.font		= txtOriginal.font;
				m_txtMesh.fontSize	= txtOriginal.fontSize;
				m_txtMesh.fontStyle	= txtOriginal.fontStyle;
				m_txtMesh.richText	= txtOriginal.richText;
				m_txtMesh.tabSize	= txtOriginal.tabSize;
				m_txtMesh.lineSpacing = txtOriginal.lineSpacing;
				m_txtMesh.offsetZ	= txtOriginal.offsetZ;
			}

			public void UpdateRenderer( MeshRenderer rendOriginal )
			{
				if( rendOriginal == null ) return;

				m_meshRenderer.sortingLayerID = rendOriginal.sortingLayerID;
				m_meshRenderer.sortingLayerName = rendOriginal.sortingLayerName;
			}
		}






		public bool resolutionDependant;
		public float pixelSize	= 1f;
		public Color outlineColor= Color.black;
		public int doubleResolution = 1024;
		
		/// <summary>
		/// Eight serialized directions: the four sides and the four diagonals around the text.
		/// </summary>
		[SerializeField]
		private	Outline[]			m_arrOutlines =
		{
			new Outline( new Vector3(  0f,  1f, 0f ) ),
			new Outline( new Vector3(  1f,  1f, 0f ) ),
			new Outline( new Vector3(  1f,  0f, 0f ) ),
			new Outline( new Vector3(  0f, -1f, 0f ) ),
			new Outline( new Vector3(  1f, -1f, 0f ) ),
			new Outline( new Vector3( -1f, -1f, 0f ) ),
			new Outline( new Vector3( -1f,  0f, 0f ) ),
			new Outline( new Vector3( -1f,  1f, 0f ) ),
		};

		private TextMesh m_txtMesh;
		private MeshRenderer m_meshRenderer;
		private Material m_matOutline;

		/// <summary>
		/// Set in Start; UpdateText checks it so no copy is touched before its child object exists.
		/// </summary>
		private bool		m_bStarted;

		private void Start()
		{
			m_bStarted		= true;

			if( m_arrOutlines != null && m_arrOutlines.Length > 0 )
			{
				// One material copy shared by all the outlines, so changing it leaves the host's
				// material alone.
				m_matOutline	= new Material( m_meshRenderer.material );
				// The outline alpha is the text alpha squared, e.g. 0.5 gives 0.25, so the outline
				// fades faster than the text.
				outlineColor.a	= m_txtMesh.color.a * m_txtMesh.color.a;
  
				// Indexing the array acts on the stored structs; working on copies would lose the
				// transform and TextMesh references that Initialize saves.
				for( int i=0; i < m_arrOutlines.Length; ++i )
				{
					m_arrOutlines[i].Initialize( this.transform, m_matOutline );
					m_arrOutlines[i].UpdatePosition( pixelSize );
					m_arrOutlines[i].UpdateText( m_txtMesh, outlineColor );
				}
			}
		}
 
		public void UpdateText()
		{
			if( !m_bStarted ) return;
			if( m_arrOutlines == null || m_arrOutlines.Length <= 0 ) return;

			// Alpha is recomputed on each call, so a changed text alpha carries over to the
			// outline.
			outlineColor.a	= m_txtMesh.color.a * m_txtMesh.color.a;
			for( int i=0; i < m_arrOutlines.Length; ++i )
			{
				m_arrOutlines[i].UpdateText( m_txtMesh, outlineColor );
			}
		}

		private void Awake()
		{
			m_txtMesh = this.GetComponent<TextMesh>();
			m_meshRenderer = this.GetComponent<MeshRenderer>();
		}
	}

	public static class TextMeshEx
	{
		/// <summary>
		/// Sets the text, then makes sure an outline exists: a newly added component picks the text
		/// up in its own Start, while an existing one refreshes its copies at once.
		/// </summary>
		public static void SetOutlineText( this TextMesh txtMesh, string newText )
		{
			txtMesh.text = newText;
			var txtOutline = txtMesh.GetComponent<TextMeshOutline>();

			if( txtOutline == null )
				txtOutline = txtMesh.gameObject.AddComponent<TextMeshOutline>();
			else
				txtOutline.UpdateText();
		}
	}
}
