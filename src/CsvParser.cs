using UnityEngine;
using System.Text.RegularExpressions;
using System.Linq;

   /// <summary>
   /// This class has methods for generating a 2D string array from
   /// CSV file as string.
   /// </summary>
public class CsvParser
{
      /// <summary>
      /// Outputs the content of a 2D array, useful for checking the importer
      ///</summary>
      public static void DebugOutputGrid( string[,] grid )
      {
         string textOutput = string.Empty;
         // GetUpperBound returns the last index, so these loops skip the extra padding row and
         // column that SplitCsvGrid allocates.
         for ( int y = 0; y < grid.GetUpperBound(1); y++ ) {
            for ( int x = 0; x < grid.GetUpperBound(0); x++ ) {
               textOutput += grid[x,y];
               textOutput += "|";
            }
            textOutput += "\n";
         }
         Util.d(textOutput);
      }

      /// <summary>
      /// Splits CSV text into a 2D string grid
      ///</summary>
      public static string[,] SplitCsvGrid(string csvText)
      {
         // Lines are split on newline only. A trailing carriage return stays on each line, and the
         // line regex treats it as a separator.
         string[] lines = csvText.Split("\n"[0]);

         // find the max width of the grid
         int width = 0;
         for ( int i = 0; i < lines.Length; i++ ) {
            string[] row = SplitCsvLine( lines[i] );
            width = Mathf.Max( width, row.Length );
         }

         // create new 2D string grid to output to
         string[,] outputGrid = new string[width + 1, lines.Length + 1];
         for ( int y = 0; y < lines.Length; y++ ) {
            string[] row = SplitCsvLine( lines[ y ] );
            for ( int x = 0; x < row.Length; x++ ) {

               outputGrid[x,y] = row[x];

               // replace "" with "
               outputGrid[x, y] = outputGrid[x, y].Replace("\"\"", "\"");
            }
         }

         return outputGrid;
      }

      public static string[] SplitCsvLine(string line)
      {
          // ExplicitCapture drops the unnamed groups, so Groups[1] is x. Quoted fields come back
          // without their outer quotes, so "b,""c""" yields b,""c"".
          return (from Match m in Regex.Matches( line,
            @"(((?<x>(?=[,\r\n]+))|""(?<x>([^""]|"""")+)""|(?<x>[^,\r\n]+)),?)",
            RegexOptions.ExplicitCapture)
                  select m.Groups[1].Value).ToArray();
      }

}
