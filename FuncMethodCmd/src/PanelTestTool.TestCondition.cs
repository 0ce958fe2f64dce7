/*
 * Builds the panel-test pattern data for this tool in three independent ways: it renders a preview
 * bitmap of the grid and pattern, converts a pattern's coordinates into IC-resolution start/end
 * point lists, and writes a point list to a .dps text file. InitialTestCondition and
 * InitialTestConditionFromDPSFile both clear and refill the same PattenCoordinates_Start/End lists
 * and recompute dBorderX/Y and dAA_* on m_Panel_LocalVar, so whichever runs last decides what
 * those shared values hold. Within each conversion, the border and active-area values are computed
 * before the per-point loop that reads them. GetBackGroundImage reads only szDrawPanelSize and the
 * pattern, and GenDPSFIle reads only its arguments.
 */
using CommonExt;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using ThirdPartyTools;

namespace FuncMethodCmd
{
    public partial class PanelTestTool
    {
        /// <summary>
        /// Renders the pattern as a preview image sized to szDrawPanelSize: a dashed blue grid,
        /// then either red segments or circles with number labels, or filled red dots for
        /// SinglePoint patterns. Grid indexes from patternData are mapped linearly to pixels. The
        /// spacing divides by iGridXMax - 1 and iGridYMax - 1, so each axis needs iMax_X[0] and
        /// iMax_Y[0] of at least 1.
        /// </summary>
        public Bitmap GetBackGroundImage(Pattern_Format patternData)
        {
            // iMax_X[0] is the highest grid index, so the line count is one more. For example,
            // iMax_X[0] = 4 gives 5 vertical lines.
            int iGridXMax = patternData.iMax_X[0] + 1;
            int iGridYMax = patternData.iMax_Y[0] + 1;
            int iSpace = 0;
            int j = 0;

            // The bitmap is returned undisposed, so the caller owns it and must dispose it. Only
            // the Graphics is released here.
            Bitmap bmp = new Bitmap(szDrawPanelSize.Width,szDrawPanelSize.Height);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                PointF pStart = new PointF(iSpace, j);
                PointF pEnd = new PointF(iSpace, j + szDrawPanelSize.Height);
                // In GDI+, DashPattern lengths are multiples of the pen width, so {1, 1} on a
                // 2-pixel pen gives 2-pixel dashes separated by 2-pixel gaps.
                Pen p = new Pen(Color.Blue, 2);
                p.DashStyle = DashStyle.Custom;
                p.DashPattern = new float[] { 1, 1 };
                for (int i = 0; i < iGridXMax; i++)
                {
                    g.DrawLine(p, pStart, pEnd);
                    // The step is (Width - 1) / (lines - 1), so the last line lands on the final
                    // pixel column. With Width 801 and 5 lines the step is 200, giving lines at x
                    // = 0, 200, 400, 600 and 800.
                    pStart.X += ((float)szDrawPanelSize.Width - 1) / (iGridXMax - 1);
                    pEnd.X += ((float)szDrawPanelSize.Width - 1) / (iGridXMax - 1);
                }

                // Both points are reset to the top-left before the horizontal pass. They restart
                // at y = 0 and step by (Height - 1) / (lines - 1) in the same way as the vertical
                // pass.
                pStart = new PointF(iSpace, j);
                pEnd = new PointF(iSpace + szDrawPanelSize.Width, j);
                for (int i = 0; i < iGridYMax; i++)
                {
                    g.DrawLine(p, pStart, pEnd);
                    pStart.Y += ((float)szDrawPanelSize.Height - 1) / (iGridYMax - 1);
                    pEnd.Y += ((float)szDrawPanelSize.Height - 1) / (iGridYMax - 1);
                }
                // Line and circle patterns take this branch. Only Pattern_Style.SinglePoint takes
                // the filled-dot branch below, so SinglePoint_zigZag is drawn as segments here.
                if (patternData.PatternStyle != Pattern_Style.SinglePoint)
                {
                    // The dashed grid pen is replaced by a solid red pen of the same width. The
                    // old pen is disposed first so that it is not leaked.
                    p.Dispose();
                    p = new Pen(Color.Red, 2);
                    for (int i = 0; i < patternData.iNumber.Count; i++)
                    {
                        if (patternData.isDrawingCircle)
                        {
                            // Grid index to pixel: index / (lines - 1) * size. For example, on an
                            // 801-pixel-wide panel with 5 columns, index 2 maps to 2 / 4 * 801 =
                            // 400.5.
                            pStart = new PointF(((float)patternData.StartX[i] / (iGridXMax - 1)) * szDrawPanelSize.Width, ((float)patternData.StartY[i] / (iGridYMax - 1)) * szDrawPanelSize.Height);
                            pEnd = new PointF(((float)patternData.EndX[i] / (iGridXMax - 1)) * szDrawPanelSize.Width, ((float)patternData.EndY[i] / (iGridYMax - 1)) * szDrawPanelSize.Height);

                            // The circle's diameter is taken from the horizontal distance between
                            // start and end. It is left at x = (int)pStart.X, and its vertical
                            // centre is (int)pStart.Y plus half the vertical distance. The height
                            // value only moves the centre and does not set the size.
                            float width = System.Math.Abs(pStart.X - pEnd.X);
                            float height = Math.Abs(pStart.Y - pEnd.Y);
                            float x1 = (int)pStart.X + width / 2;
                            float y1 = (int)pStart.Y + height / 2;
                            g.DrawEllipse(p, x1 - width / 2, y1 - width / 2, width, width);
                        }
                        else
                        {
                            // The same pixel mapping as the circle case is used.
                            pStart = new PointF(((float)patternData.StartX[i] / (iGridXMax - 1)) * szDrawPanelSize.Width, ((float)patternData.StartY[i] / (iGridYMax - 1)) * szDrawPanelSize.Height);
                            pEnd = new PointF(((float)patternData.EndX[i] / (iGridXMax - 1)) * szDrawPanelSize.Width, ((float)patternData.EndY[i] / (iGridYMax - 1)) * szDrawPanelSize.Height);
                            // After the segment is drawn, pStart is reused as the label position.
                            // The label is moved 10 pixels right or down, or 25 pixels left or up
                            // when moving right or down would pass the panel edge. For example,
                            // with Width 800 a start at x = 795 puts the label at x = 770.
                            g.DrawLine(p, pStart, pEnd);

                            //加大點編號
                            if (pStart.X + 10 > szDrawPanelSize.Width)
                            {
                                pStart.X = pStart.X - 25;
                            }
                            else
                            {
                                pStart.X = pStart.X + 10;
                            }
                            if (pStart.Y + 10 > szDrawPanelSize.Height)
                            {
                                pStart.Y = pStart.Y - 25;
                            }
                            else
                            {
                                pStart.Y = pStart.Y + 10;
                            }
                            // A 20-point Tahoma font is created and disposed for each label.
                            using (Font font = new Font("Tahoma", 20))
                                g.DrawString(patternData.iNumber[i].ToString(), font, Brushes.Red, pStart.X, pStart.Y);
                        }
                    }
                }
                else
                {
                    // SinglePoint patterns draw only the start point of each entry; the end
                    // coordinates are not read here.
                    p.Dispose();
                    p = new Pen(Color.Red, 2);
                    for (int i = 0; i < patternData.iNumber.Count; i++)
                    {
                        pStart = new PointF(((float)patternData.StartX[i] / (iGridXMax - 1)) * szDrawPanelSize.Width, ((float)patternData.StartY[i] / (iGridYMax - 1)) * szDrawPanelSize.Height);
                        // Every dot is a fixed 30-by-30-pixel disc centred on the mapped start
                        // point, whatever the panel size.
                        float width = 30;
                        float height = 30;
                        // The label rules match the segment branch, except that this branch tests
                        // with >= rather than >. A point exactly 10 pixels from the right edge,
                        // such as x = 790 on an 800-wide panel, therefore gets its label moved
                        // left here but right in the segment branch.
                        g.FillEllipse(Brushes.Red, pStart.X - width / 2, pStart.Y - height / 2, width, height);
                        //加大點編號
                        if (pStart.X + 10 >= szDrawPanelSize.Width)
                        {
                            pStart.X = pStart.X - 25;
                        }
                        else
                        {
                            pStart.X = pStart.X + 10;
                        }
                        if (pStart.Y + 10 >= szDrawPanelSize.Height)
                        {
                            pStart.Y = pStart.Y - 25;
                        }
                        else
                        {
                            pStart.Y = pStart.Y + 10;
                        }
                        using (Font font = new Font("Tahoma", 20))
                            g.DrawString(patternData.iNumber[i].ToString(), font, Brushes.Red, pStart.X, pStart.Y);
                    }
                }
                // Disposes the red pen that replaced the grid pen in whichever branch ran.
                p.Dispose();
            }
            // The returned bitmap holds the white background, the grid and all the pattern marks.
            return bmp;
        }

        /// <summary>
        /// Converts each pattern entry from grid indexes to IC coordinates and stores the pairs in
        /// PattenCoordinates_Start/End. The conversion is a linear map plus border adjustments.
        /// Those adjustments depend on MachineName, PatternStyle, isDrawingCircle and
        /// bIsNewLanvoRiaIndentation. The method also sets patternData.isBorder. isBorder is one
        /// flag for the whole pattern, so each entry that reaches an assignment overwrites it, and
        /// the value left afterwards comes from the last such entry.
        /// </summary>
        public void InitialTestCondition(Pattern_Format patternData)
        {
            // Both lists are rebuilt from scratch, so an earlier conversion is discarded. The two
            // lists stay index-aligned: entry k of Start pairs with entry k of End.
            m_Panel_LocalVar.PanelTestTool_Var.PatternSettingVar.PattenCoordinates_Start.Clear();
            m_Panel_LocalVar.PanelTestTool_Var.PatternSettingVar.PattenCoordinates_End.Clear();

            // The border width in IC counts equals the IC counts per panel unit times the physical
            // border. For example, dICResX 1001, dPanelWidth 100 and deBorderWidth 5 give 10 * 5 =
            // 50.
            m_Panel_LocalVar.PanelTestTool_Var.dBorderX = ((dICResX - 1) / dPanelWidth) * (double)deBorderWidth;
            m_Panel_LocalVar.PanelTestTool_Var.dBorderY = ((dICResY - 1) / dPanelHeight) * (double)deBorderHeight;

            // The active area is the panel minus a border on both sides, in IC counts. With the
            // numbers above, it is 10 * (100 - 10) = 900.
            m_Panel_LocalVar.PanelTestTool_Var.dAA_Width = ((dICResX - 1) / dPanelWidth) * ((dPanelWidth - (2 * (double)deBorderWidth)));
            m_Panel_LocalVar.PanelTestTool_Var.dAA_Height = ((dICResY - 1) / dPanelHeight) * ((dPanelHeight - (2 * (double)deBorderHeight)));

            int iGridXMax = patternData.iMax_X[0] + 1;
            int iGridYMax = patternData.iMax_Y[0] + 1;
            
            // The IC distance between adjacent grid columns inside the active area. With dAA_Width
            // 900 and 10 columns (iMax_X[0] = 9), dAA_X is 900 / 9 = 100.
            m_Panel_LocalVar.PanelTestTool_Var.dAA_X = m_Panel_LocalVar.PanelTestTool_Var.dAA_Width / (iGridXMax - 1);
            m_Panel_LocalVar.PanelTestTool_Var.dAA_Y = m_Panel_LocalVar.PanelTestTool_Var.dAA_Height / (iGridYMax - 1);

            for (int i = 0; i < patternData.iNumber.Count; i++)
            {
                #region 就畫點將座標 指轉換為 IC座標

                // The raw linear map sends grid index 0 to 0 and the last index to dICResX - 1.
                // For example, index 9 of 10 columns on dICResX 1001 maps to 1000. The branches
                // below then adjust these raw values.
                double x1 = (patternData.StartX[i] / (iGridXMax - 1)) * (dICResX - 1);
                double y1 = (patternData.StartY[i] / (iGridYMax - 1)) * (dICResY - 1);
                double x2 = (patternData.EndX[i] / (iGridXMax - 1)) * (dICResX - 1);
                double y2 = (patternData.EndY[i] / (iGridYMax - 1)) * (dICResY - 1);

                // Only the Balance machine uses the shifts below. All other machines use the
                // bIsNewLanvoRiaIndentation rules further down.
                if (MachineName == Machine.Balance)
                {
                    // When both borders are zero, all Balance shifts are skipped and the raw
                    // linear map is stored unchanged.
                    if (m_Panel_LocalVar.PanelTestTool_Var.dBorderX != 0 || m_Panel_LocalVar.PanelTestTool_Var.dBorderY != 0)  // 避免面板測試出現decimal過大跳出Error，需加此判斷式
                    {
                        // Line patterns come here. Points that lie in a left or right border
                        // strip, and then in a top or bottom strip, are pulled inward. The y test
                        // further down sees any x-strip changes already made to y1 and y2.
                        if (patternData.PatternStyle != Pattern_Style.SinglePoint 
                            && patternData.PatternStyle != Pattern_Style.SinglePoint_zigZag)
                        {
                            // 轉換IC 座標
                            // 若是此點在的邊界的話，需將該點向內移
                            if (x1 < (m_Panel_LocalVar.PanelTestTool_Var.dBorderX) || x1 > ((dICResX) - (m_Panel_LocalVar.PanelTestTool_Var.dBorderX)))
                            {
                                // The start lies in a left or right border strip, meaning x1 <
                                // dBorderX or x1 > dICResX - dBorderX. A start on the first or
                                // last grid row also sets isBorder.
                                if ((patternData.StartY[i] == 0) || (patternData.StartY[i] == (iGridYMax - 1)))
                                {
                                    //面板上最上方的那個點，判斷為橫線
                                    patternData.isBorder = true;    //手動將第一個點與最後一個點的點設為邊界，就不會被放大了
                                    // 判斷該線為橫線或是直線
                                    // 橫線
                                    if (y1 == y2)
                                    {
                                        // Inside the y1 == y2 branch, the greater-than and
                                        // less-than tests cannot match, so the outcome depends on
                                        // y1 == 0. A line on the top edge moves down by half of
                                        // dBorderY, and any other line moves up by half of it.
                                        // With dBorderY 50 that is 25 counts.
                                        if (y1 > y2)
                                        {
                                            y1 = y1 - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY / 2;
                                            y2 = y2 + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY / 2;
                                        }
                                        else if (y1 < y2)
                                        {
                                            y1 = y1 + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY / 2;
                                            y2 = y2 - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY / 2;
                                        }
                                        // 此線為單點
                                        else if (y1 == y2 && y1 == 0)
                                        {
                                            y1 = y1 + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY / 2;
                                            y2 = y2 + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY / 2;
                                        }
                                        else
                                        {
                                            y1 = y1 - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY / 2;
                                            y2 = y2 - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY / 2;
                                        }
                                    }
                                    else
                                    {
                                        //把向內縮排到的寬度塞回去
                                        if (x1 > x2)
                                        {
                                            // The two ends move toward each other by a full
                                            // dBorderX, which shortens the segment by twice the
                                            // border. For example, with dBorderX 50, x1 = 1000 and
                                            // x2 = 0 become 950 and 50.
                                            x1 = x1 - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX;
                                            x2 = x2 + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX;
                                        }
                                        else if (x1 < x2)
                                        {
                                            x1 = x1 + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX;
                                            x2 = x2 - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX;
                                        }
                                    }
                                }
                                else
                                {
                                    //面板上的中間的點，判斷為直線
                                    if (y1 == y2)
                                    {
                                        //把向內縮排到的寬度塞回去
                                        if (x1 > x2)
                                        {
                                            // A horizontal line starting in a side strip on a
                                            // middle row has its x ends pulled inward by dBorderX,
                                            // in the same way as the edge-row case.
                                            x1 = x1 - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX;
                                            x2 = x2 + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX;
                                        }
                                        else if (x1 < x2)
                                        {
                                            x1 = x1 + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX;
                                            x2 = x2 - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX;
                                        }
                                        //依造總線寬做位移轉換
                                        y1 += (float)m_Panel_LocalVar.PanelTestTool_Var.dAA_Y * (float)patternData.StartY[i] + (float)(m_Panel_LocalVar.PanelTestTool_Var.dBorderY) - y1;
                                        // Together with the line above, the "+= value - y" form
                                        // sets y to dAA_Y * grid index + dBorderY, measured from
                                        // the border. For example, with dAA_Y 100 and dBorderY 50,
                                        // row 4 maps to 450. The end point uses EndY.
                                        y2 += (float)m_Panel_LocalVar.PanelTestTool_Var.dAA_Y * (float)patternData.EndY[i] + (float)(m_Panel_LocalVar.PanelTestTool_Var.dBorderY) - y2;
                                    }
                                }
                            }
                            // 若是此點在的邊界的話，需將該點向內移
                            if (y1 < (m_Panel_LocalVar.PanelTestTool_Var.dBorderY) || y1 > ((dICResY) - (m_Panel_LocalVar.PanelTestTool_Var.dBorderY)))
                            {
                                // This mirrors the x-strip block with the axes swapped. A start in
                                // a top or bottom strip on the first or last grid column sets
                                // isBorder and adjusts x, and a vertical line on a middle column
                                // is pulled inward in y.
                                if ((patternData.StartX[i] == 0) || (patternData.StartX[i] == (iGridXMax - 1)))
                                {
                                    //面板上最左方的那個點，判斷為直線
                                    patternData.isBorder = true;    //手動將第一個點與最後一個點的點設為邊界，就不會被放大了
                                    // 判斷該線為橫線或是直線
                                    // 橫線
                                    if (x1 == x2)
                                    {
                                        // With x1 equal to x2 here, the x1 == 0 test decides the
                                        // outcome: a line on the left edge moves right by half of
                                        // dBorderX, and any other line moves left by half of it.
                                        if (x1 > x2)
                                        {
                                            x1 = x1 - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX / 2;
                                            x2 = x2 + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX / 2;
                                        }
                                        else if (x1 < x2)
                                        {
                                            x1 = x1 + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX / 2;
                                            x2 = x2 - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX / 2;
                                        }
                                        else if (x1 == x2 && x1 == 0)
                                        {
                                            x1 = x1 + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX / 2;
                                            x2 = x2 + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX / 2;
                                        }
                                        else
                                        {
                                            x1 = x1 - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX / 2;
                                            x2 = x2 - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX / 2;
                                        }
                                    }
                                    else
                                    {
                                        //把向內縮排到的寬度塞回去
                                        if (y1 > y2)
                                        {
                                            // Vertical ends move toward each other by a full
                                            // dBorderY, for example y1 = 0 and y2 = 1000 become 50
                                            // and 950 when dBorderY is 50.
                                            y1 = y1 - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY;
                                            y2 = y2 + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY;
                                        }
                                        else if (y1 < y2)
                                        {
                                            y1 = y1 + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY;
                                            y2 = y2 - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY;
                                        }
                                    }
                                }
                                else
                                {
                                    //面板上的中間的點，判斷為橫線
                                    if (x1 == x2)
                                    {
                                        //把向內縮排到的寬度塞回去
                                        if (y1 > y2)
                                        {
                                            // A vertical line on a middle column has its y ends
                                            // pulled inward by dBorderY before x is re-placed from
                                            // the active-area grid below.
                                            y1 = y1 - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY;
                                            y2 = y2 + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY;
                                        }
                                        else if (y1 < y2)
                                        {
                                            y1 = y1 + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY;
                                            y2 = y2 - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY;
                                        }
                                        //依造總線寬做位移轉換
                                        x1 += (float)m_Panel_LocalVar.PanelTestTool_Var.dAA_X * (float)patternData.StartX[i] + (float)(m_Panel_LocalVar.PanelTestTool_Var.dBorderX) - x1;
                                        // As with y above, x becomes dAA_X * column + dBorderX.
                                        // For example, with dAA_X 100 and dBorderX 50, column 3
                                        // maps to 350.
                                        x2 += (float)m_Panel_LocalVar.PanelTestTool_Var.dAA_X * (float)patternData.EndX[i] + (float)(m_Panel_LocalVar.PanelTestTool_Var.dBorderX) - x2;
                                    }
                                }
                            }
                        }
                        else if (patternData.PatternStyle == Pattern_Style.SinglePoint_zigZag)
                        {
                            // 因為 DOT PATTERN AA 放大 1格，座標改成 (2n-1) / 2(n-2)
                            x1 = (2 * patternData.StartX[i] - 1) / (2 * (iGridXMax - 2)) * (dICResX - 1);
                            // The zig-zag dot style replaces the raw map for all four values with
                            // (2 * index - 1) / (2 * (lines - 2)) * (resolution - 1). This places
                            // each index half a cell earlier, spread over lines - 2 cells. It
                            // divides by iGridXMax - 2, so it needs at least 3 grid lines per
                            // axis.
                            y1 = (2 * patternData.StartY[i] - 1) / (2 * (iGridYMax - 2)) * (dICResY - 1);
                            x2 = (2 * patternData.EndX[i] - 1) / (2 * (iGridXMax - 2)) * (dICResX - 1);
                            y2 = (2 * patternData.EndY[i] - 1) / (2 * (iGridYMax - 2)) * (dICResY - 1);
                        }
                        else
                        {
                            #region 單點座標轉換
                            // Any start on an outer row or column sets isBorder for a single-point
                            // pattern.
                            if (patternData.StartX[i] == 0 || patternData.StartX[i] == (iGridXMax - 1) || patternData.StartY[i] == 0 || patternData.StartY[i] == (iGridYMax - 1))     // 當最邊緣格子會放大
                            {
                                patternData.isBorder = true;    //手動將第一個點與最後一個點的點設為邊界，就不會被放大了
                            }
                            // Corner dots move diagonally inward by half of each border. With
                            // borders of 50, the top-left raw point (0, 0) becomes (25, 25). Both
                            // endpoints are shifted according to the start's corner.
                            if (patternData.StartX[i] == 0 && patternData.StartY[i] == 0)               //左上角
                            {
                                x1 = x1 + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX / 2;
                                y1 = y1 + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY / 2;
                                x2 = x2 + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX / 2;
                                y2 = y2 + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY / 2;
                            }
                            else if (patternData.StartX[i] == 0 && patternData.StartY[i] == (iGridYMax - 1))   //左下角
                            {
                                x1 = x1 + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX / 2;
                                y1 = y1 - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY / 2;
                                x2 = x2 + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX / 2;
                                y2 = y2 - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY / 2;
                            }
                            else if (patternData.StartX[i] == (iGridXMax - 1) && patternData.StartY[i] == 0)   //右上角
                            {
                                x1 = x1 - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX / 2;
                                y1 = y1 + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY / 2;
                                x2 = x2 - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX / 2;
                                y2 = y2 + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY / 2;
                            }
                            else if (patternData.StartX[i] == (iGridXMax - 1) && patternData.StartY[i] == (iGridYMax - 1))   //右下角
                            {
                                x1 = x1 - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX / 2;
                                y1 = y1 - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY / 2;
                                x2 = x2 - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX / 2;
                                y2 = y2 - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY / 2;
                            }
                            else
                            {
                                #region 那個點是在面板第一列

                                // Edge dots that are not at a corner move inward only on the axis
                                // that touches the edge, again by half the border. Both endpoints
                                // follow the start index.
                                if (patternData.StartX[i] == 0)                                                         // X 軸：邊界轉換
                                {
                                    x1 = x1 + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX / 2;
                                    x2 = x2 + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX / 2;
                                }
                                if (patternData.StartX[i] == (iGridXMax - 1))
                                {
                                    x1 = x1 - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX / 2;
                                    x2 = x2 - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX / 2;
                                }
                                if (patternData.StartY[i] == 0)                                                         // Y 軸：邊界轉換
                                {
                                    y1 = y1 + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY / 2;
                                    y2 = y2 + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY / 2;
                                }
                                if (patternData.StartY[i] == (iGridYMax - 1))
                                {
                                    y1 = y1 - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY / 2;
                                    y2 = y2 - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY / 2;
                                }

                                #endregion
                            }

                            // Dots on middle rows are re-placed inside the active area at dAA_Y *
                            // row + dBorderY, for example 100 * 2 + 50 = 250. The end point uses
                            // EndY while the test uses StartY.
                            if (patternData.StartY[i] > 0 && patternData.StartY[i] < (iGridYMax - 1))             // 中間的區域轉換
                            {
                                y1 += (float)m_Panel_LocalVar.PanelTestTool_Var.dAA_Y * (float)patternData.StartY[i] + (float)(m_Panel_LocalVar.PanelTestTool_Var.dBorderY) - y1;
                                y2 += (float)m_Panel_LocalVar.PanelTestTool_Var.dAA_Y * (float)patternData.EndY[i] + (float)(m_Panel_LocalVar.PanelTestTool_Var.dBorderY) - y2;
                            }
                            // Middle-column dots are re-placed in the same way at dAA_X * column +
                            // dBorderX.
                            if (patternData.StartX[i] > 0 && patternData.StartX[i] < (iGridXMax - 1))
                            {
                                x1 += (float)m_Panel_LocalVar.PanelTestTool_Var.dAA_X * (float)patternData.StartX[i] + (float)(m_Panel_LocalVar.PanelTestTool_Var.dBorderX) - x1;
                                x2 += (float)m_Panel_LocalVar.PanelTestTool_Var.dAA_X * (float)patternData.EndX[i] + (float)(m_Panel_LocalVar.PanelTestTool_Var.dBorderX) - x2;
                            }
                            #endregion
                        }
                    }
                }
                else
                {
                    // On every machine other than Balance, isBorder is decided only from the start
                    // and end grid indexes. A start on any outer row or column sets it, except for
                    // the two full-panel diagonals handled next.
                    if (patternData.StartX[i] == 0 || patternData.StartX[i] == (iGridXMax - 1) || patternData.StartY[i] == 0 || patternData.StartY[i] == (iGridYMax - 1))     // 當在邊緣時
                    {
                        // A line from the top-left to the bottom-right corner, or from the
                        // top-right to the bottom-left, clears isBorder instead of setting it.
                        if ((patternData.StartX[i] == 0 && patternData.StartY[i] == 0) && (patternData.EndX[i] == (iGridXMax - 1) && patternData.EndY[i] == (iGridYMax - 1)))     // 左上角到右下角
                        {
                            patternData.isBorder = false;
                        }
                        else if ((patternData.StartX[i] == (iGridXMax - 1) && patternData.StartY[i] == 0) && (patternData.EndX[i] == 0 && patternData.EndY[i] == (iGridYMax - 1)))    // 右上角到左下角
                        {
                            patternData.isBorder = false;
                        }
                        else
                        {
                            patternData.isBorder = true;    //手動將第一個點與最後一個點的點設為邊界，就不會被放大了
                        }
                    }

                    // Without bIsNewLanvoRiaIndentation, non-Balance coordinates keep the raw
                    // linear map.
                    if (this.bIsNewLanvoRiaIndentation == true)
                    {
                        if (patternData.PatternStyle != Pattern_Style.SinglePoint)
                        {
                            // Circle patterns keep their raw coordinates, with no border
                            // adjustment.
                            if (patternData.isDrawingCircle)
                            {
                                //跳過 畫線 不做任何轉換
                            }
                            else
                            {
                                // X 軸：邊界轉換
                                if (patternData.StartX[i] == 0)
                                {
                                    // Each endpoint is adjusted on its own: an edge index moves
                                    // inward by half the border. Start and end are handled
                                    // separately below, so a line from the edge to the middle gets
                                    // different rules at each end.
                                    x1 = x1 + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX / 2;
                                }
                                if (patternData.StartX[i] == (iGridXMax - 1))
                                {
                                    x1 = x1 - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX / 2;
                                }

                                // Y 軸：邊界轉換
                                if (patternData.StartY[i] == 0)
                                {
                                    y1 = y1 + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY / 2;
                                }
                                if (patternData.StartY[i] == (iGridYMax - 1))
                                {
                                    y1 = y1 - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY / 2;
                                }

                                //中間區間轉換
                                if (patternData.StartY[i] > 0 && patternData.StartY[i] < (iGridYMax - 1))
                                {
                                    // Middle indexes are spread over resolution - 1 - border and
                                    // then moved by half the border. For example, with dICResY
                                    // 1001, dBorderY 50 and 10 rows, row 3 gives 3 / 9 * 950 + 25
                                    // = 341.67. The same formula at rows 0 and 9 gives 25 and 975,
                                    // matching the half-border edge shifts, so all rows lie evenly
                                    // between those two limits.
                                    y1 += (float)patternData.StartY[i] / (iGridYMax - 1f) * ((float)dICResY - 1f - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY) - y1;
                                    y1 = y1 + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY / 2;
                                }
                                if (patternData.StartX[i] > 0 && patternData.StartX[i] < (iGridXMax - 1))
                                {
                                    x1 += (float)patternData.StartX[i] / (iGridXMax - 1f) * ((float)dICResX - 1f - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX) - x1;
                                    x1 = x1 + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX / 2;
                                }

                                // X 軸：邊界轉換
                                if (patternData.EndX[i] == 0)
                                {
                                    // The end point gets the same edge and middle rules, keyed on
                                    // EndX and EndY.
                                    x2 = x2 + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX / 2;
                                }
                                if (patternData.EndX[i] == (iGridXMax - 1))
                                {
                                    x2 = x2 - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX / 2;
                                }
                                // Y 軸：邊界轉換
                                if (patternData.EndY[i] == 0)
                                {
                                    y2 = y2 + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY / 2;
                                }
                                if (patternData.EndY[i] == (iGridYMax - 1))
                                {
                                    y2 = y2 - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY / 2;
                                }
                                //中間區間轉換
                                if (patternData.EndY[i] > 0 && patternData.EndY[i] < (iGridYMax - 1))
                                {
                                    // The end-point middle-row case works like the start, for
                                    // example row 6 of 10 gives 6 / 9 * 950 + 25 = 658.33.
                                    y2 += (float)patternData.EndY[i] / (iGridYMax - 1f) * ((float)dICResY - 1f - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY) - y2;
                                    y2 = y2 + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY / 2;
                                }
                                if (patternData.EndX[i] > 0 && patternData.EndX[i] < (iGridXMax - 1))
                                {
                                    x2 += (float)patternData.EndX[i] / (iGridXMax - 1f) * ((float)dICResX - 1f - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX) - x2;
                                    x2 = x2 + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX / 2;
                                }
                            }
                        }
                        else
                        {
                            // X 軸：邊界轉換
                            if (patternData.StartX[i] == 0)
                            {
                                // For SinglePoint only the start is adjusted, using the same rules
                                // as above. The end keeps the raw linear map.
                                x1 = x1 + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX / 2;
                            }
                            if (patternData.StartX[i] == (iGridXMax - 1))
                            {
                                x1 = x1 - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX / 2;
                            }

                            // Y 軸：邊界轉換
                            if (patternData.StartY[i] == 0)
                            {
                                y1 = y1 + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY / 2;
                            }
                            if (patternData.StartY[i] == (iGridYMax - 1))
                            {
                                y1 = y1 - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY / 2;
                            }

                            //中間區間轉換
                            if (patternData.StartY[i] > 0 && patternData.StartY[i] < (iGridYMax - 1))
                            {
                                y1 += (float)patternData.StartY[i] / (iGridYMax - 1f) * ((float)dICResY - 1f - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY) - y1;
                                y1 = y1 + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY / 2;
                            }
                            if (patternData.StartX[i] > 0 && patternData.StartX[i] < (iGridXMax - 1))
                            {
                                x1 += (float)patternData.StartX[i] / (iGridXMax - 1f) * ((float)dICResX - 1f - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX) - x1;
                                x1 = x1 + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX / 2;
                            }
                        }
                    }
                }
                // Each entry adds exactly one start and one end, which keeps the two lists
                // index-aligned.
                m_Panel_LocalVar.PanelTestTool_Var.PatternSettingVar.PattenCoordinates_Start.Add(new PointD(x1, y1));
                m_Panel_LocalVar.PanelTestTool_Var.PatternSettingVar.PattenCoordinates_End.Add(new PointD(x2, y2));

                #endregion 就畫點將座標 指轉換為 IC座標
            }

            // 將剩下的空間補齊 iMax個點
            int coordinatenumber = m_Panel_LocalVar.PanelTestTool_Var.PatternSettingVar.PattenCoordinates_Start.Count;
            // Filler pairs are appended, 50 for every converted entry. Four entries give 200
            // fillers and lists of 204. An empty pattern gets no fillers.
            for (int i = 0; i < coordinatenumber * 50; i++)
            {
                // Each filler has both coordinates set to 65535.
                m_Panel_LocalVar.PanelTestTool_Var.PatternSettingVar.PattenCoordinates_Start.Add(new PointD(65535d,65535d));
                m_Panel_LocalVar.PanelTestTool_Var.PatternSettingVar.PattenCoordinates_End.Add(new PointD(65535d, 65535d));
            }
        }

        /// <summary>
        /// Fills the same shared coordinate lists as InitialTestCondition. Here the input
        /// coordinates are treated as positions in a frame bounded by the
        /// _dLeftTop/_dRightTop/_dRightDown corners, and each is mapped to IC counts by a per-axis
        /// offset and scale, with no border rules.
        /// </summary>
        public void InitialTestConditionFromDPSFile(Pattern_Format patternData)
        {
            #region lock 起來...但是不知道在幹嘛...只知道這東西叫做DCI

            // Clears the previous conversion. The lists are rebuilt index-aligned below.
            m_Panel_LocalVar.PanelTestTool_Var.PatternSettingVar.PattenCoordinates_Start.Clear();
            m_Panel_LocalVar.PanelTestTool_Var.PatternSettingVar.PattenCoordinates_End.Clear();

            // Recomputes and stores the same border and active-area values as
            // InitialTestCondition. The coordinate mapping below does not read them.
            m_Panel_LocalVar.PanelTestTool_Var.dBorderX = ((dICResX - 1) / dPanelWidth) * (double)deBorderWidth;
            m_Panel_LocalVar.PanelTestTool_Var.dBorderY = ((dICResY - 1) / dPanelHeight) * (double)deBorderHeight;

            m_Panel_LocalVar.PanelTestTool_Var.dAA_Width = ((dICResX - 1) / dPanelWidth) * ((dPanelWidth - (2 * (double)deBorderWidth)));
            m_Panel_LocalVar.PanelTestTool_Var.dAA_Height = ((dICResY - 1) / dPanelHeight) * ((dPanelHeight - (2 * (double)deBorderHeight)));

            int iGridXMax = patternData.iMax_X[0] + 1;
            int iGridYMax = patternData.iMax_Y[0] + 1;

            m_Panel_LocalVar.PanelTestTool_Var.dAA_X = m_Panel_LocalVar.PanelTestTool_Var.dAA_Width / (iGridXMax - 1);
            m_Panel_LocalVar.PanelTestTool_Var.dAA_Y = m_Panel_LocalVar.PanelTestTool_Var.dAA_Height / (iGridYMax - 1);

            #endregion lock 起來...但是不知道在幹嘛...只知道這東西叫做DCI

            #region

            //求出Panel的Off set值
            double Ax = _dICResX - 1;
            // The X span runs from the top-left to the top-right corner. The Y span runs from the
            // top-right to the bottom-right corner, while the Y offset below uses the top-left
            // corner. Equal corner values would make a span zero.
            double Bx = _dRightTopX - _dLeftTopX;
            double Ay = _dICResY - 1;
            double By = _dRightDownY - _dRightTopY;
            // Scale from the input frame to IC counts. For example, _dICResX 1001 with corners at
            // x = 10 and 110 gives dx = 1000 / 100 = 10.
            double dx = Ax / Bx;
            double dy = Ay / By;
            for (int i = 0; i < patternData.iNumber.Count; i++)
            {
                #region 將下下來的DPSFile座標 指轉換為 IC座標

                // Offset then scale. With the example above, StartX 60 maps to (60 - 10) * 10 =
                // 500, and a point on the right corner maps to 1000.
                double x1 = (patternData.StartX[i] - _dLeftTopX) * dx;
                double y1 = (patternData.StartY[i] - _dLeftTopY) * dy;
                double x2 = (patternData.EndX[i] - _dLeftTopX) * dx;
                double y2 = (patternData.EndY[i] - _dLeftTopY) * dy;

                #endregion 將下下來的DPSFile座標 指轉換為 IC座標

                // One start and one end are added per entry, keeping the two lists aligned.
                m_Panel_LocalVar.PanelTestTool_Var.PatternSettingVar.PattenCoordinates_Start.Add(new PointD(x1, y1));
                m_Panel_LocalVar.PanelTestTool_Var.PatternSettingVar.PattenCoordinates_End.Add(new PointD(x2, y2));
            }

            // 將剩下的空間補齊 iMax個點
            int coordinatenumber = m_Panel_LocalVar.PanelTestTool_Var.PatternSettingVar.PattenCoordinates_Start.Count;
            // The same padding as InitialTestCondition: 50 filler pairs of (65535, 65535) per
            // converted entry.
            for (int i = 0; i < coordinatenumber * 50; i++)
            {
                m_Panel_LocalVar.PanelTestTool_Var.PatternSettingVar.PattenCoordinates_Start.Add(new PointD(65535d, 65535d));
                m_Panel_LocalVar.PanelTestTool_Var.PatternSettingVar.PattenCoordinates_End.Add(new PointD(65535d, 65535d));
            }

            #endregion
        }

        /// <summary>
        /// Writes the points as an INI-style text file named sFileName plus ".dps" in the current
        /// working directory. Any existing file with that name is overwritten. Returns true after
        /// the write; an exception from File.WriteAllText propagates to the caller rather than
        /// producing false.
        /// </summary>
        public bool GenDPSFIle(System.Collections.Generic.List<DataFormat> DicPointData, string sFileName)
        {
            // Section numbers and the Count value both start at 1 and follow list order.
            int pointNum = 1;
            string szMsgToFile = string.Empty;
            // The header section records the number of point sections that follow. An empty list
            // writes only this header, with ListCount=0.
            szMsgToFile += string.Format(@"[ListCountSec]" + "\r\n");
            szMsgToFile += string.Format(@"ListCount={0}" + "\r\n", DicPointData.Count);
            foreach (DataFormat info in DicPointData)
            {
                // One [ActivePenParaN] section is written per point, for example [ActivePenPara1],
                // [ActivePenPara2] and so on.
                szMsgToFile += string.Format(@"[ActivePenPara" + "{0}" + "]" + "\r\n", pointNum);
                // X and Y use the "#0.000" format: 3.14159 becomes "3.142" and 0.5 becomes
                // "0.500". The current culture decides the decimal separator.
                szMsgToFile += string.Format("X={0}\r\n", info.location.X.ToString("#0.000"));
                szMsgToFile += string.Format("Y={0}\r\n", info.location.Y.ToString("#0.000"));
                szMsgToFile += string.Format("Z=0\r\n");
                szMsgToFile += string.Format("V=0\r\n");
                szMsgToFile += string.Format("R=0\r\n");
                szMsgToFile += string.Format("Count={0}\r\n", pointNum);
                szMsgToFile += string.Format("PointType={0}\r\n", (int)info.pointType);
                // RobotCol and RobotRow come from Machinelocation, separately from the X and Y
                // location.
                szMsgToFile += string.Format("RobotCol={0}\r\n", info.Machinelocation.X);
                szMsgToFile += string.Format("RobotRow={0}\r\n", info.Machinelocation.Y);
                // The counts are the highest indexes plus one, so iMaxX 9 is written as
                // RobotColCount=10.
                szMsgToFile += string.Format("RobotColCount={0}\r\n", info.iMaxX + 1);
                szMsgToFile += string.Format("RobotRowCount={0}\r\n", info.iMaxY + 1);
                szMsgToFile += string.Format("PanelCoordX1=0\r\n");
                szMsgToFile += string.Format("PanelCoordY1=0\r\n");
                szMsgToFile += string.Format("PanelCoordX2=0\r\n");
                szMsgToFile += string.Format("PanelCoordY2=0\r\n");
                // Z, V, R and the four PanelCoord keys are always 0, and WaitTime is always 10,
                // for every point.
                szMsgToFile += string.Format("WaitTime=10\r\n");
                pointNum++;
            }

            // The path is the working directory at call time, not the executable's folder. The
            // whole text is built in memory first and then written in a single call.
            File.WriteAllText(Directory.GetCurrentDirectory() + "\\" + sFileName + ".dps", szMsgToFile);
            // The result is true on every path that reaches this point.
            return true;
        }
    }
}
