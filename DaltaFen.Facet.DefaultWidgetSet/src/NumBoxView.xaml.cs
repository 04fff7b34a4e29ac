/*
 * Drives a row of image-backed text cells. The view owns one set of styling values (cell image,
 * size, font colour and font settings) that every cell shares. SetIntervals builds one cell per
 * interval and uses the interval as that cell's left spacing. SetText then fills the cells in
 * order and expects exactly one string per cell, so SetIntervals has to be called first. The view
 * is its own DataContext, which lets the markup bind to Cells and, through each cell, to these
 * shared values.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DaltaFen.Facet.DefaultWidgetSet.Shared;
using DaltaFen.Facet.Shared.Infrastructure;

namespace DaltaFen.Facet.DefaultWidgetSet
{
    public partial class NumBoxView
    {
        public NumBoxView()
        {
            InitializeComponent();
            // Brush values start as empty solid brushes rather than null, while the numeric and
            // font values start from their defaults.
            CellImage = new Observable<Brush>(new SolidColorBrush());
            CellWidth = new Observable<int>();
            CellHeight = new Observable<int>();
            FontColor = new Observable<Brush>(new SolidColorBrush());
            TextFontSize = new Observable<double>();
            TextFontFamily = new Observable<FontFamily>();
            TextFontStyle = new Observable<FontStyle>();
            TextFontWeight = new Observable<FontWeight>();
            DataContext = this;
            Cells = new DispatchedObservableCollection<CellViewModel>();
        }

        public DispatchedObservableCollection<CellViewModel> Cells { get; private set; }
        public Observable<Brush> CellImage { get; private set; }
        public Observable<int> CellWidth { get; private set; }
        public Observable<int> CellHeight { get; private set; }
        public Observable<Brush> FontColor { get; private set; }
        public Observable<double> TextFontSize { get; private set; }
        public Observable<FontFamily> TextFontFamily { get; private set; }
        public Observable<FontStyle> TextFontStyle { get; private set; }
        public Observable<FontWeight> TextFontWeight { get; private set; }

        /// <summary>
        /// Wraps the image in an ImageBrush that becomes the background of every cell; a null image
        /// clears that background for all cells.
        /// </summary>
        public void SetCellImage(ImageSource value)
        {
            if (value != null)
            {
                ImageBrush brush = new ImageBrush(value);
                CellImage.Value = brush;
            }
            else
            {
                CellImage.Value = null;
            }
        }

        public void SetIntervals(IEnumerable<int> intervals)
        {
            // Clearing comes first, so a null sequence leaves the view with no cells at all.
            Cells.Clear();
            if (intervals == null)
            {
                return;
            }
            foreach (int i in intervals)
            {
                // Each integer becomes one cell's left margin, so [0, 4, 4] gives three cells
                // where the second and third sit 4 units to the right of the cell before them.
                Cells.Add(new CellViewModel(this, i));
            }
        }

        public void SetColor(Color color)
        {
            // One frozen brush is shared by the text of every cell.
            FontColor.Value = new SolidColorBrush(color).FreezeIt();
        }

        public void SetText(string[] strings)
        {
            // Texts are matched to cells by position, so with 3 cells an array of 2 strings throws
            // ArgumentException and no cell changes.
            if (Cells.Count != strings.Length)
            {
                throw new ArgumentException("Strings array has incorrect length. Expected " + Cells.Count + ", but was " + strings.Length);
            }
            for (int i = 0; i < strings.Length; i++)
            {
                Cells[i].SetText(strings[i]);
            }
        }
    }
}
