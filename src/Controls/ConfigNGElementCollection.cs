/*
 * Places clickable elements in a grid of six fixed-width columns, filling row by row and adding
 * fixed-height rows for as many elements as the caller declares. A lone element is shown larger
 * and spans three columns, and IsSingleElement reports that case.
 */
namespace melleVan.Controls {
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    
    /// <summary>
    /// Helper class to visualize a collection of actions/elements.
    /// </summary>
    public class ConfigNGElementCollection : Grid {
          
        private const int ConfigNGElementCollectionColumnCount = 6;

        // GUI
        private const double ConfigNGSuperNodeRowHeight = 25; // determined from css..
        private const double ConfigNGSuperNodeColumnWidth = 120;

        
        private int m_count = 0;

        /// <summary>
        /// Parameterized constructor.
        /// Initializes a new grid for the given elements and the given element count.
        /// </summary>
        public ConfigNGElementCollection(IEnumerable<ConfigNGClickable> elements, int count) {
            this.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            this.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

            this.m_count = count;
            int elemPerRow = 0;
            int columnCount = ConfigNGElementCollectionColumnCount;

            // The row count is the ceiling of count/6: 13 gives 2 full rows plus 1 for the
            // remainder, so 3 rows, and 0 gives no rows. It comes from count, not from the
            // elements enumerated.
            elemPerRow = count / columnCount;
            if ((count % columnCount) != 0) // add last line if any remaining element
                elemPerRow++;

            // create Grid RowCount * ColumnCount of the same widht
            RowDefinition rowDef = null;
            for (int I = 0; I < elemPerRow; I++) {
                rowDef = new RowDefinition();
                rowDef.Height = new GridLength(ConfigNGSuperNodeRowHeight);
                this.RowDefinitions.Add(rowDef);
            }
            ColumnDefinition colDef = null;
            // There are always six columns, even when fewer elements are given.
            for (int I = 0; I < columnCount; I++) {
                colDef = new ColumnDefinition();
                colDef.Width = new GridLength(ConfigNGSuperNodeColumnWidth);
                this.ColumnDefinitions.Add(colDef);
            }
            int column = 0;
            int row = 0;
            foreach (ConfigNGClickable elem in elements) {
                this.Children.Add(elem);
                Grid.SetRow(elem, row);
                Grid.SetColumn(elem, column);
                // A single element gets a 16-point normal font and spans three columns.
                if (count == 1) {
                    elem.FontSize = 16;
                    elem.FontWeight = System.Windows.FontWeights.Normal;
                    elem.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                    Grid.SetColumnSpan(elem, 3);
                }
                // Wraps after the sixth column, so the seventh element lands at row 1, column 0.
                column++;
                if (column >= columnCount) {
                    row++;
                    column = 0; // wrap columns
                }
            }
        }
        
        /// <summary>
        /// Reflects the count passed to the constructor, not the number of children actually added.
        /// </summary>
        public bool IsSingleElement {
            get {
                return m_count == 1;
            }
        }
    }
}
