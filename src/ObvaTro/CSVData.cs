/*
 * Parses CSV text into a two-dimensional string grid indexed [column, row], where row 0 holds the
 * column names, and maps each name to its column index. Callers either pass a file path to the
 * constructor or call ParseCSV directly, then read cells through the typed getters. The named
 * getters resolve the column through GetColumnIndex and delegate to the index overloads, which log
 * a parse failure and return a fallback instead of throwing.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;


namespace ObvaTro
{
	public class CSVData {
		private string[,]						m_szGrid;
		private string							m_szTablePath;

		private Dictionary<string, int> 		m_dicColIndex = new Dictionary<string, int>(); // Col Name, Col Index
		private int 							m_iLineCount;
		
		public CSVData()
		{
		}
		
		/// <summary>
		/// Any exception, such as a missing file, is logged and swallowed. The grid stays null and
		/// the path unset, so later reads throw.
		/// </summary>
		public CSVData( string szTablePath )
		{
			try {
				string	szCSV = File.ReadAllText ( szTablePath );
				
				if ( ParseCSV( szCSV ) == false )
				{
					DebugEmpty.LogErrorFormat ( "Error :{0}", szTablePath );
					return;
				}
				
				// The path is stored only after a successful parse, so error messages from a
				// failed table show an empty table name.
				m_szTablePath = szTablePath;
			}
			catch ( Exception e ) {
				DebugEmpty.LogErrorFormat ( "Error :{0}, {1}", szTablePath, e );
			}
		}
		
		
		public	int				GetLineCount
		{
			get {
				return m_iLineCount;
			}
		}
		
		
		public bool	ParseCSV(string szCSV)
		{
			if ( string.IsNullOrEmpty( szCSV ) )
			{
				return false;
			}
			
			m_szGrid = CSVReader.SplitCsvGrid( szCSV );
			
			for ( int i = 0, iMax = m_szGrid.GetUpperBound(0); i < iMax; ++i )
			{
				try
				{
					// Add throws on a duplicate or null header, which aborts the parse with false.
					// Columns already added stay in the dictionary, and the line count is left
					// unset.
					m_dicColIndex.Add ( m_szGrid[i, 0], i );
				}
				catch (System.Exception e)
				{
					DebugEmpty.LogErrorFormat ("load column failed. col({2}) = [{0}]\nerror = {1}", m_szGrid[i, 0], e, i);
					return false;
				}
			}

			// This is the upper bound of the row dimension, the last row index, not the number of
			// rows.
			m_iLineCount		= m_szGrid.GetUpperBound(1);

			return true;
		}
		
		public int GetColumnIndex( string szColName )
		{
			// An unknown name logs and returns 0, so the caller silently reads the first column
			// rather than failing.
			int	iColIndex = 0;
			if (m_dicColIndex.TryGetValue( szColName, out iColIndex) == false)
			{
				DebugEmpty.LogErrorFormat ("CSVData GetColumnIndex failed. table = [{0}], ColName = [{1}]", m_szTablePath, szColName);
			}
			
			return iColIndex;
		}
		
		public bool TryParseColumnIndex( string szColName, out int index )
		{
			bool parsed = m_dicColIndex.TryGetValue(szColName, out index);
			if (parsed == false)
			{
				DebugEmpty.LogErrorFormat ("CSVData GetColumnIndex failed. table = [{0}], ColName = [{1}]", m_szTablePath, szColName);
			}
			
			return parsed;
		}
		
		
		public	string	GetString( int iLineIndex, string szColName )
		{
			int iColIndex = GetColumnIndex( szColName );
			
			return	m_szGrid[iColIndex, iLineIndex];
		}
		
		public	string	GetString( int iLineIndex, int iColIndex )
		{
			return	m_szGrid[iColIndex, iLineIndex];
		}


		public	int		GetInt( int iLineIndex, string szColName, int iDefault = 0, bool bPassEmpty = true )
		{
			int iColIndex = GetColumnIndex( szColName );
			
			return	GetInt( iLineIndex, iColIndex, iDefault, bPassEmpty ); 
		}
		
		public	int		GetInt( int iLineIndex, int iColIndex, int iDefault = 0, bool bPassEmpty = true )
		{
			// With bPassEmpty true, an empty cell returns iDefault quietly. With false, it falls
			// through to TryParse, which fails, logs and still returns iDefault. Example: "" gives
			// iDefault, "12" gives 12, and "1.5" logs and gives iDefault.
			if ( bPassEmpty && string.IsNullOrEmpty( m_szGrid[iColIndex, iLineIndex] ) )
			{
				return iDefault;
			}
			
			int		iTemp = iDefault;
			if ( int.TryParse( m_szGrid[iColIndex, iLineIndex], out iTemp ) == false )
			{
				DebugEmpty.LogErrorFormat ("CSVData GetInt failed. table = [{0}], ColIndex = [{1}], LineIndex = [{2}]",
					m_szTablePath, iColIndex, iLineIndex);
				return	iDefault;
			}
		
			return	iTemp;
		}



		public	long	GetLong( int iLineIndex, string szColName, long iDefault = 0, bool bPassEmpty = true )
		{
			int iColIndex = GetColumnIndex( szColName );
			
			return	GetLong( iLineIndex, iColIndex, iDefault, bPassEmpty ); 
		}
		
		public	long	GetLong( int iLineIndex, int iColIndex, long iDefault = 0, bool bPassEmpty = true )
		{
			// Same empty-cell and failure rules as the int overload, over the 64-bit range.
			if ( bPassEmpty && string.IsNullOrEmpty( m_szGrid[iColIndex, iLineIndex] ) )
			{
				return iDefault;
			}
			
			long		iTemp = iDefault;
			if ( long.TryParse( m_szGrid[iColIndex, iLineIndex], out iTemp ) == false )
			{
				DebugEmpty.LogErrorFormat ("CSVData GetLong failed. table = [{0}], ColIndex = [{1}], LineIndex = [{2}]",
					m_szTablePath, iColIndex, iLineIndex);
				return	iDefault;
			}
		
			return	iTemp;
		}
		
		
		
		public	double	GetDouble( int iLineIndex, string szColName, double dDefault = 0.0, bool bPassEmpty = true  )
		{
			int iColIndex = GetColumnIndex( szColName );
			
			return	GetDouble( iLineIndex, iColIndex, dDefault, bPassEmpty ); 
		}
		
		public	double	GetDouble( int iLineIndex, int iColIndex, double dDefault = 0.0, bool bPassEmpty = true  )
		{
			if ( bPassEmpty && string.IsNullOrEmpty( m_szGrid[iColIndex, iLineIndex] ) )
			{
				return dDefault;
			}
			
			double	dValue = 0.0;
			// On a failed parse, TryParse leaves dValue at 0.0 and that is what is returned, not
			// dDefault. Parsing follows the current culture's number format.
			if ( double.TryParse( m_szGrid[iColIndex, iLineIndex], out dValue ) == false )
			{
				DebugEmpty.LogErrorFormat ("CSVData GetDouble failed. table = [{0}], ColIndex = [{1}], LineIndex = [{2}]",
					m_szTablePath, iColIndex, iLineIndex);
			}
		
			return	dValue;
		}
		
		
		public	float	GetFloat( int iLineIndex, string szColName, float fDefault = 0.0f, bool bPassEmpty = true )
		{
			int iColIndex = GetColumnIndex( szColName );
			
			return	GetFloat( iLineIndex, iColIndex, fDefault, bPassEmpty ); 
		}
		
		public	float	GetFloat( int iLineIndex, int iColIndex, float fDefault = 0.0f, bool bPassEmpty = true )
		{
			if ( bPassEmpty && string.IsNullOrEmpty( m_szGrid[iColIndex, iLineIndex] ) )
			{
				return fDefault;
			}
			
			float		fValue = 0.0f;
			// Unlike the double overload, a failed parse returns fDefault. The current culture
			// decides whether "1.5" or "1,5" parses.
			if ( float.TryParse( m_szGrid[iColIndex, iLineIndex], out fValue ) == false )
			{
				DebugEmpty.LogErrorFormat ("CSVData GetFloat failed. table = [{0}], ColIndex = [{1}], LineIndex = [{2}]",
					m_szTablePath, iColIndex, iLineIndex);
				return	fDefault;
			
			}
		
			return	fValue;
		}
		
		public	bool	GetBool( int iLineIndex, string szColName )
		{
			int iColIndex = GetColumnIndex( szColName );
			
			bool bValue = false;
			// bool.TryParse accepts only "true" or "false", ignoring case and surrounding
			// whitespace. Anything else, including an empty cell or "1", logs and returns false.
			if ( bool.TryParse( m_szGrid[iColIndex, iLineIndex], out bValue ) == false )
			{
				DebugEmpty.LogErrorFormat ("CSVData GetBool failed. table = [{0}], ColName = [{1}], LineIndex = [{2}]",
					m_szTablePath, szColName, iLineIndex);
			}

			return bValue;
		}
	}
}
