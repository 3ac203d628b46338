/*
 * Static helpers that write a two-dimensional string grid as delimited text under Assets/Resources
 * and read such text back into a grid. The grid's first index is the column and its second is the
 * row, both when saving and when loading. The remaining helpers check, copy, delete or load image
 * files. Their names are resolved under Application.persistentDataPath unless addPath is false.
 */
using UnityEngine;
using System.IO;


public class FileLoaderEditorHelper
{


	/// <summary>
	/// Cells are written as they are, with no quoting or escaping. The delimiter goes only between
	/// cells and a newline only between rows, so the text ends with no trailing separator.
	/// </summary>
	public static void saveCSV(string[,] grid, string fileName = "level_data_1", string delimiter = ",")
	{

				string output = string.Empty;
				// The outer loop walks rows (dimension 1) and the inner loop walks columns
				// (dimension 0). For example, grid[0,0]="a", grid[1,0]="b", grid[0,1]="c" and
				// grid[1,1]="d" give "a,b", a newline, then "c,d".
				for (int i = 0; i <= grid.GetUpperBound (1); i++) {
						for (int j = 0; j <= grid.GetUpperBound (0); j++) {
								output += grid [j, i];
								if (j < grid.GetUpperBound (0))
										output += delimiter;
						}
						if (i < grid.GetUpperBound (1))
								output += System.Environment.NewLine;

				}
				// The path is relative to the working directory, and an existing file is
				// overwritten.
				File.WriteAllText ("Assets/Resources/" + fileName + ".csv", output);
		}



		/// <summary>
		/// Produces the same text as the name-based overload but takes the file name from the
		/// asset's name. A null asset writes nothing.
		/// </summary>
		public static void saveCSV (string[,] grid, TextAsset textAsset, string delimiter = ",")
		{
				if (textAsset == null) {
						return;
				}
				string output = string.Empty;
				for (int i = 0; i <= grid.GetUpperBound (1); i++) {
						for (int j = 0; j <= grid.GetUpperBound (0); j++) {
								output += grid [j, i];
								if (j < grid.GetUpperBound (0))
										output += delimiter;
						}
						if (i < grid.GetUpperBound (1))
								output += System.Environment.NewLine;
				}
				File.WriteAllText ("Assets/Resources/" + textAsset.name + ".csv", output);
		}


		/// <summary>
		/// Loads the asset through Resources.Load by name, without an extension, and splits only on
		/// '\n'. Empty lines are kept, so a trailing newline adds a row whose first cell is empty.
		/// </summary>
		public static string[,] loadCSV (string fileName = "level_spider_1", string delimiter = ",")
		{
				char[] delimiters = delimiter.ToCharArray ();
				TextAsset textAsset = (TextAsset)Resources.Load (fileName);
				string data = textAsset.text;
				string[] lines = data.Split (new char[] { '\n' });
				string[] rowCoordinates = lines [0].Trim ().Split (delimiters);
				// The width comes from the first line only. A shorter later line leaves its
				// trailing cells null, and a longer one indexes past the grid.
				string[,] grid = new string[rowCoordinates.Length, lines.Length];
				for (int j = 0; j < lines.Length; j++) {
						// Trim also strips the '\r' that Windows line endings leave at the end of
						// each line.
						string[] originalCoordinates = lines [j].Trim ().Split (delimiters);
						for (int i = 0; i < originalCoordinates.Length; i++) {
								grid [i, j] = originalCoordinates [i];

						}
				}
				return grid;
		}

		public static string[,] loadCSV (TextAsset textAsset, string delimiter = ",")
		{
				char[] delimiters = delimiter.ToCharArray ();
				string data = textAsset.text;
				// Unlike the name-based loader, entries that are exactly empty are dropped, so
				// blank lines and a trailing newline add no rows. A text with no lines at all
				// makes lines[0] throw.
				string[] lines = data.Split (new string[]{ "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
				string[] rowCoordinates = lines [0].Trim ().Split (delimiters);
				string[,] grid = new string[rowCoordinates.Length, lines.Length];
				for (int j = 0; j < lines.Length; j++) {
						string[] originalCoordinates = lines [j].Trim ().Split (delimiters);
						for (int i = 0; i < originalCoordinates.Length; i++) {
								grid [i, j] = originalCoordinates [i];

						}
				}
				return grid;
		}


		/// <summary>
		/// Parses a raw string the same way as the TextAsset overload.
		/// </summary>
		public static string[,] loadCSVText (string textData, string delimiter = ",")
		{
				char[] delimiters = delimiter.ToCharArray ();
				string data = textData;
				string[] lines = data.Split (new string[]{ "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
				string[] rowCoordinates = lines [0].Trim ().Split (delimiters);
				string[,] grid = new string[rowCoordinates.Length, lines.Length];
				for (int j = 0; j < lines.Length; j++) {
						string[] originalCoordinates = lines [j].Trim ().Split (delimiters);
						for (int i = 0; i < originalCoordinates.Length; i++) {
								grid [i, j] = originalCoordinates [i];

						}
				}
				return grid;
		}


	/// <summary>
	/// With addPath false, fileName is used exactly as given.
	/// </summary>
	public static bool IsSpriteFileExists(string fileName, bool addPath = true)
	{
		string filePath = string.Empty;
		if (addPath) 	filePath += Application.persistentDataPath + "/";
		filePath += fileName;

		return File.Exists (filePath);
	}


	public static Sprite LoadSpriteFromFile(string fileName, bool addPath = true)
	{
		string filePath = string.Empty;
		if (addPath) 	filePath += Application.persistentDataPath + "/";
		filePath += fileName;

		Texture2D tx = null;

		if (File.Exists (filePath)) {
			var fileData = File.ReadAllBytes (filePath);
			// LoadImage replaces the 2x2 contents with the decoded image at its own size.
			tx = new Texture2D (2, 2, TextureFormat.ARGB32, false);
			tx.filterMode = FilterMode.Bilinear;
			tx.LoadImage(fileData);
			
            // The sprite rectangle takes its size from the camera's render size rather than from
            // the texture, and the pivot (0,0) is the bottom-left corner.
            Rect rec = new Rect(Vector2.zero, CameraLogic.Instance.renderSize);
			Sprite bgSprite = Sprite.Create(tx, rec, new Vector2(0, 0));

			return bgSprite;
		}
		return null;
	}



	/// <summary>
	/// addPath applies to both names. The destination is overwritten, and false means the source
	/// was missing, so nothing was copied.
	/// </summary>
	public static bool CopyFiles(string fileName, string fileName2, bool addPath = true)
	{
		string filePath = string.Empty;
		if (addPath) 	filePath += Application.persistentDataPath + "/";
		filePath += fileName;

		string filePath2 = string.Empty;
		if (addPath) 	filePath2 += Application.persistentDataPath + "/";
		filePath2 += fileName2;

		if (File.Exists (filePath)) {
			File.Copy(filePath, filePath2, true);
			return true;
		}
		return false;
	}


	/// <summary>
	/// Returns true only when the file existed and was deleted.
	/// </summary>
	public static bool RemoveSpriteFile(string fileName, bool addPath = true)
	{
		string filePath = string.Empty;
		if (addPath) 	filePath += Application.persistentDataPath + "/";
		filePath += fileName;

		if (File.Exists (filePath)) {
			File.Delete(filePath);
			return true;
		}
		return false;
	}




}
