/*
 * Builds the preview image of a panel for one pattern. It starts with a blank bitmap of
 * szDrawPanelSize and draws a dashed blue grid on it, either across the whole bitmap or inside a
 * gray border frame. It then draws the pattern in light blue as segments, an ellipse or filled
 * dots, with pen widths and dot sizes converted from the edge and centre limits in mm. It also
 * writes the border, active-area and grid-pitch sizes in pixels into the shared PanelTestTool_Var,
 * and later steps read them back. It relies on SetTestSetting having set the panel size, border,
 * limits, machine and the DPS golden corners. CalculatePatternResult draws the reported points
 * over the returned bitmap, saves it and disposes it.
 */
using System;
using System.Drawing;
using CommonExt;

namespace FuncMethodCmd
{
  public partial class PanelTestTool
  {
    #region Draw Panel bitmap

    /// <summary>
    /// Returns a new bitmap that the caller owns and must dispose. The grid dimensions come only
    /// from the first entries of iMax_X and iMax_Y. Each segment or dot comes from index i of
    /// StartX/StartY/EndX/EndY, for i up to iNumber.Count.
    /// </summary>
    public Bitmap GetPanelBitmap(Pattern_Format patternData)
    {
      // A new Bitmap with only a size is 32 bpp ARGB and starts fully transparent, so anything not
      // drawn below stays see-through.
      var tempBitmap = new Bitmap(szDrawPanelSize.Width, szDrawPanelSize.Height);
      // The grid has iMax + 1 points per axis; for example, iMax_X[0] = 10 gives 11 columns. Later
      // steps divide by iGridX - 1 and iGridY - 1, so each axis needs at least two grid points for
      // finite pixel steps.
      int iGridX = patternData.iMax_X[0] + 1, iGridY = patternData.iMax_Y[0] + 1;
      using (Graphics gGraphics = Graphics.FromImage(tempBitmap))
      {
        // These starting values are overwritten before use in both grid branches.
        PointF pfLineStart = new PointF(0, 0), pfLineEnd = new PointF(0, szDrawPanelSize.Height);
        // A 2 px dashed pen for the grid. DashPattern lengths are multiples of the pen width, so
        // {1, 1} gives 2 px dashes and 2 px gaps.
        var drawLinePen = new Pen(Color.Blue, 2);
        drawLinePen.DashStyle = System.Drawing.Drawing2D.DashStyle.Custom;
        drawLinePen.DashPattern = new float[] {1, 1};
        // Converts mm to pixels as (size - 1) / panel size in mm, then multiplies by the limit.
        // For example, 600 px over a 60 mm panel is 10 px/mm, so a 1.5 mm edge limit becomes 15
        // px. The int-by-double division is done in double.
        float dedgeV = (float) ((szDrawPanelSize.Height - 1) / dPanelHeight * dEdgeLimit);
        float dedgeH = (float) ((szDrawPanelSize.Width - 1) / dPanelWidth * dEdgeLimit);
        float dcenterV = (float) ((szDrawPanelSize.Height - 1) / dPanelHeight * dCenterLimit);
        float dcenterH = (float) ((szDrawPanelSize.Width - 1) / dPanelWidth * dCenterLimit);
        // Doubling turns the ± limit into the full band width: 15 px becomes 30 px, which is used
        // as a pen width or dot diameter.
        dedgeV *= 2;
        dedgeH *= 2;
        dcenterV *= 2;
        dcenterH *= 2;
        // The panel diagonal in mm. It is used only to scale the pen width for diagonal segments.
        double dPanleLong = Math.Sqrt(Math.Pow(dPanelWidth, 2) + Math.Pow(dPanelHeight, 2));

        // The pen width for diagonal segments is twice the centre limit, scaled along the
        // diagonal. For example, an 80×60 mm panel has a 100 mm diagonal; a 1 mm limit gives a
        // ratio of 0.02, and on an 800×600 px span (diagonal 1000 px) that is 20 px.
        double dLineWidthRatio = dCenterLimit * 2 / dPanleLong;
        float dLineWidth = (float) Math.Sqrt(Math.Pow((szDrawPanelSize.Height - 1) * dLineWidthRatio, 2) + Math.Pow((szDrawPanelSize.Width - 1) * dLineWidthRatio, 2));

        // The border thickness and active-area size in pixels. They are stored in the shared
        // variables rather than locals, so they are still there after this method returns. For
        // example, 800 px over 80 mm with a 2 mm border gives dBorderX = 20 and dAA_Width = 10 ×
        // 76 = 760.
        m_Panel_LocalVar.PanelTestTool_Var.dBorderX = (szDrawPanelSize.Width - 1) / dPanelWidth * deBorderWidth;
        m_Panel_LocalVar.PanelTestTool_Var.dBorderY = (szDrawPanelSize.Height - 1) / dPanelHeight * deBorderHeight;
        m_Panel_LocalVar.PanelTestTool_Var.dAA_Width = (szDrawPanelSize.Width - 1) / dPanelWidth * (dPanelWidth - 2 * deBorderWidth);
        m_Panel_LocalVar.PanelTestTool_Var.dAA_Height = (szDrawPanelSize.Height - 1) / dPanelHeight * (dPanelHeight - 2 * deBorderHeight);
        // The active-area pitch per grid step. For example, 760 px over 10 steps is 76 px, so
        // column c sits at 76·c + dBorderX in the framed layout.
        m_Panel_LocalVar.PanelTestTool_Var.dAA_X = m_Panel_LocalVar.PanelTestTool_Var.dAA_Width / (iGridX - 1);
        m_Panel_LocalVar.PanelTestTool_Var.dAA_Y = m_Panel_LocalVar.PanelTestTool_Var.dAA_Height / (iGridY - 1);

        // else 一代新舊薄膜面內預壓//// draw line
        if ((bIsNewSunUpIndentation == false) && (MachineName == Machine.Y1963))
        {
          // set default start point
          pfLineStart = new PointF(0, 0);

          // draw vertical line
          pfLineEnd = new PointF(0, szDrawPanelSize.Height); // set line end with Y

          // Draws iGridX vertical lines, one every (Width - 1) / (iGridX - 1) px, so the last one
          // lands on x = Width - 1. For example, 11 columns on 801 px put lines at 0, 80, …, 800.
          for (int iNowX = 0; iNowX < iGridX; iNowX++)
          {
            // While a test is running, no grid lines are drawn, but the x position still advances,
            // so the loop itself has no effect in that case.
            if (!m_Panel_LocalVar.PanelTestTool_Var.bIsTesting)
              gGraphics.DrawLine(drawLinePen, pfLineStart, pfLineEnd);
            // The float cast makes the step fractional, so positions do not drift when the width
            // does not divide evenly.
            pfLineStart.X = pfLineStart.X + ((float) (szDrawPanelSize.Width - 1) / (iGridX - 1));
            pfLineEnd.X = pfLineEnd.X + ((float) (szDrawPanelSize.Width - 1) / (iGridX - 1));
          }

          // draw horizontizontal line 
          pfLineStart = new PointF(0, 0); // set default start X,Y
          // Horizontal lines run the full bitmap width, starting at y = 0.
          pfLineEnd = new PointF(szDrawPanelSize.Width, 0); // set line end with X

          // These follow the same stepping as the vertical lines, using the height and iGridY.
          for (int iNowY = 0; iNowY < iGridY; iNowY++)
          {
            if (!m_Panel_LocalVar.PanelTestTool_Var.bIsTesting)
              gGraphics.DrawLine(drawLinePen, pfLineStart, pfLineEnd);

            pfLineStart.Y = pfLineStart.Y + ((float) (szDrawPanelSize.Height - 1) / (iGridY - 1));
            pfLineEnd.Y = pfLineEnd.Y + ((float) (szDrawPanelSize.Height - 1) / (iGridY - 1));
          }
        }
        else
        {
          // Any case other than old-style indentation on Y1963 paints a gray frame dBorderX wide
          // on the left and right and dBorderY high on the top and bottom, then draws the grid
          // inside it.
          var brShape = new SolidBrush(Color.Gray);
          gGraphics.FillRectangle(brShape, 0, 0, (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX, szDrawPanelSize.Height);
          gGraphics.FillRectangle(brShape, szDrawPanelSize.Width - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX, 0, (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX, szDrawPanelSize.Height);
          gGraphics.FillRectangle(brShape, 0, 0, szDrawPanelSize.Width, (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY);
          gGraphics.FillRectangle(brShape, 0, szDrawPanelSize.Height - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY, szDrawPanelSize.Width, (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY);

          // Vertical lines inside the frame start at x = dBorderX and run from y = dBorderY to
          // Height - dBorderY. The step is (Width - 1 - 2·dBorderX) / (iGridX - 1). For example,
          // (800 - 40) / 10 = 76 puts lines at x = 20 … 780.
          pfLineStart = new PointF((float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX, (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY); // set default start X,Y
          pfLineEnd = new PointF((float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX, szDrawPanelSize.Height - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY); // set line end with X
          for (int iNowX = 0; iNowX < iGridX; iNowX++)
          {
            if (!m_Panel_LocalVar.PanelTestTool_Var.bIsTesting)
              gGraphics.DrawLine(drawLinePen, pfLineStart, pfLineEnd);
            pfLineStart.X = pfLineStart.X + ((float)(szDrawPanelSize.Width - 1 - m_Panel_LocalVar.PanelTestTool_Var.dBorderX * 2) / (iGridX - 1));
            pfLineEnd.X = pfLineEnd.X + ((float)(szDrawPanelSize.Width - 1 - m_Panel_LocalVar.PanelTestTool_Var.dBorderX * 2) / (iGridX - 1));
          }

          // Horizontal lines are framed the same way: they start at y = dBorderY, span x from
          // dBorderX to Width - dBorderX, and use the active-area height as the step base.
          pfLineStart = new PointF((float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX, (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY); // set default start X,Y
          pfLineEnd = new PointF(szDrawPanelSize.Width - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX, (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY); // set line end with X
          for (int iNowY = 0; iNowY < iGridY; iNowY++)
          {
            if (!m_Panel_LocalVar.PanelTestTool_Var.bIsTesting)
              gGraphics.DrawLine(drawLinePen, pfLineStart, pfLineEnd);
            pfLineStart.Y = pfLineStart.Y + ((float)(szDrawPanelSize.Height - 1 - m_Panel_LocalVar.PanelTestTool_Var.dBorderY * 2) / (iGridY - 1));
            pfLineEnd.Y = pfLineEnd.Y + ((float)(szDrawPanelSize.Height - 1 - m_Panel_LocalVar.PanelTestTool_Var.dBorderY * 2) / (iGridY - 1));
          }
        }
        // 一代新舊薄膜面內預壓//// draw pattern
        if (MachineName == Machine.FirstGen)
        {
          // On FirstGen, non-dot styles draw segments and DotStyle draws filled ellipses. The pen
          // is declared outside the loop, so a width chosen for one segment carries over to later
          // segments that match none of the width-setting branches below.
          if (patternData.PatternStyle != Pattern_Style.DotStyle)
          {
            // The 8 px pen is the starting width. Segments that never reach a branch that resets
            // the pen are drawn with it, or with whatever pen an earlier segment left behind.
            drawLinePen = new Pen(Color.LightBlue, 8);
            // Grid indices map to pixels as index / (iGridX - 1) × (Width - 1). For example,
            // column 5 of 11 on 801 px maps to x = 400.
            if (patternData.PatternStyle != Pattern_Style.SpecialStyle)
            {
              for (int i = 0; i < patternData.iNumber.Count; i++)
              {
                // Convert the coordinate of point to the real size on bitmap
                pfLineStart = new PointF(
                    (float)patternData.StartX[i] / (iGridX - 1) * (szDrawPanelSize.Width - 1),
                    (float)patternData.StartY[i] / (iGridY - 1) * (szDrawPanelSize.Height - 1));
                // End points use the same mapping as start points, so segments are first placed on
                // the unframed grid and then adjusted for the border.
                pfLineEnd = new PointF(
                    (float)patternData.EndX[i] / (iGridX - 1) * (szDrawPanelSize.Width - 1),
                    (float)patternData.EndY[i] / (iGridY - 1) * (szDrawPanelSize.Height - 1));

                // The start lies inside the left or right border strip. Column 0 and the last
                // column always land there whenever dBorderX is above zero.
                if ((pfLineStart.X < m_Panel_LocalVar.PanelTestTool_Var.dBorderX) || (pfLineStart.X > (szDrawPanelSize.Width - m_Panel_LocalVar.PanelTestTool_Var.dBorderX)))
                {
                  // A start that is also on the top or bottom row is a corner.
                  if ((patternData.StartY[i] == 0) || (patternData.StartY[i] == (iGridY - 1)))
                  {
                    // A horizontal segment along the top or bottom row is moved to the middle of
                    // that border strip and drawn with the edge-height pen.
                    if (pfLineStart.Y == pfLineEnd.Y)
                    {
                      // 畫新舊薄膜面內預壓目在量測負片結果 取兩邊的經緯線
                      if (pfLineStart.Y > pfLineEnd.Y)
                      {
                        pfLineStart.Y = pfLineStart.Y - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY / 2;
                        pfLineEnd.Y = pfLineEnd.Y + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY / 2;
                      }
                      else if (pfLineStart.Y < pfLineEnd.Y)
                      {
                        pfLineStart.Y = pfLineStart.Y + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY / 2;
                        pfLineEnd.Y = pfLineEnd.Y - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY / 2;
                      }
                      else if ((pfLineStart.Y == pfLineEnd.Y) && (pfLineStart.Y == 0))
                      {
                        // Top row: both ends move down by half the border. For example, with
                        // dBorderY = 20, y goes from 0 to 10.
                        pfLineStart.Y = pfLineStart.Y + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY / 2;
                        pfLineEnd.Y = pfLineEnd.Y + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY / 2;
                      }
                      else
                      {
                        // Bottom row: both ends move up by half the border. For example, y = 600
                        // becomes 590.
                        pfLineStart.Y = pfLineStart.Y - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY / 2;
                        pfLineEnd.Y = pfLineEnd.Y - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY / 2;
                      }
                      // For a horizontal line the pen width sets the vertical thickness, so the
                      // edge limit in y pixels is used.
                      drawLinePen = new Pen(Color.LightBlue, dedgeV);
                    }
                    else
                    {
                      // A non-horizontal segment from a corner has each end pulled toward the
                      // other by a full dBorderX. For example, x = 0 → 800 becomes 20 → 780. A
                      // segment with equal x values is left unchanged here.
                      if (pfLineStart.X > pfLineEnd.X)
                      {
                        pfLineStart.X = pfLineStart.X - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX;
                        pfLineEnd.X = pfLineEnd.X + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX;
                      }
                      else if (pfLineStart.X < pfLineEnd.X)
                      {
                        pfLineStart.X = pfLineStart.X + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX;
                        pfLineEnd.X = pfLineEnd.X - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX;
                      }
                      // Segments from a corner that are not horizontal use the diagonal width,
                      // even if they are vertical.
                      drawLinePen = new Pen(Color.LightBlue, dLineWidth);
                    }
                  }
                  else
                  {
                    // A horizontal segment starting on a side column but not at a corner is pulled
                    // in by dBorderX at both ends and moved onto the framed grid row.
                    if (pfLineStart.Y == pfLineEnd.Y)
                    {
                      if (pfLineStart.X > pfLineEnd.X)
                      {
                        pfLineStart.X = pfLineStart.X - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX;
                        pfLineEnd.X = pfLineEnd.X + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX;
                      }
                      else if (pfLineStart.X < pfLineEnd.X)
                      {
                        pfLineStart.X = pfLineStart.X + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX;
                        pfLineEnd.X = pfLineEnd.X - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX;
                      }
                      // Adding (target - current) sets Y to dAA_Y·row + dBorderY. For example, row
                      // 5 with a 58 px pitch and a 20 px border gives y = 310.
                      pfLineStart.Y += (float)((float)m_Panel_LocalVar.PanelTestTool_Var.dAA_Y * patternData.StartY[i] + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY - pfLineStart.Y);
                      pfLineEnd.Y += (float)((float)m_Panel_LocalVar.PanelTestTool_Var.dAA_Y * patternData.EndY[i] + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY - pfLineEnd.Y);

                      // An interior horizontal segment is drawn with the centre limit in y pixels
                      // as its thickness.
                      drawLinePen = new Pen(Color.LightBlue, dcenterV);
                    }
                  }
                }
                // Tested after the side adjustments, so it reads the start y as it may already
                // have been moved. It selects starts inside the top or bottom border strip.
                if ((pfLineStart.Y < m_Panel_LocalVar.PanelTestTool_Var.dBorderY) || (pfLineStart.Y > (szDrawPanelSize.Height - m_Panel_LocalVar.PanelTestTool_Var.dBorderY)))
                {
                  // Starting on the top or bottom row and also on the first or last column means a
                  // corner.
                  if ((patternData.StartX[i] == 0) || (patternData.StartX[i] == (iGridX - 1)))
                  {
                    // A vertical segment along a side column is moved to the middle of that side's
                    // border strip and drawn with the edge-width pen.
                    if (pfLineStart.X == pfLineEnd.X)
                    {
                      // 畫新舊薄膜面內預壓目在量測負片結果 取兩邊的經緯線
                      if (pfLineStart.X > pfLineEnd.X)
                      {
                        pfLineStart.X = pfLineStart.X - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX / 2;
                        pfLineEnd.X = pfLineEnd.X + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX / 2;
                      }
                      else if (pfLineStart.X < pfLineEnd.X)
                      {
                        pfLineStart.X = pfLineStart.X + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX / 2;
                        pfLineEnd.X = pfLineEnd.X - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX / 2;
                      }
                      else if ((pfLineStart.X == pfLineEnd.X) && (pfLineStart.X == 0))
                      {
                        // Left column: both ends move right by half the border. For example, x = 0
                        // becomes 10 when dBorderX = 20.
                        pfLineStart.X = pfLineStart.X + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX / 2;
                        pfLineEnd.X = pfLineEnd.X + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX / 2;
                      }
                      else
                      {
                        // Right column: both ends move left by half the border.
                        pfLineStart.X = pfLineStart.X - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX / 2;
                        pfLineEnd.X = pfLineEnd.X - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX / 2;
                      }
                      // For a vertical line the pen width sets the horizontal thickness, so the
                      // edge limit in x pixels is used.
                      drawLinePen = new Pen(Color.LightBlue, dedgeH);
                    }
                    else if (pfLineStart.Y > pfLineEnd.Y)
                    {
                      // A non-vertical segment from a corner has both y ends pulled toward each
                      // other by a full dBorderY. The pen is not changed here, so the width set
                      // earlier is kept.
                      pfLineStart.Y = pfLineStart.Y - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY;
                      pfLineEnd.Y = pfLineEnd.Y + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY;
                    }
                    else if (pfLineStart.Y < pfLineEnd.Y)
                    {
                      // This mirrors the previous branch when the start is above the end.
                      pfLineStart.Y = pfLineStart.Y + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY;
                      pfLineEnd.Y = pfLineEnd.Y - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY;
                    }
                  }
                  else if (pfLineStart.X == pfLineEnd.X)
                  {
                    // A vertical segment from the top or bottom row at an interior column is
                    // pulled in by dBorderY at both ends.
                    if (pfLineStart.Y > pfLineEnd.Y)
                    {
                      pfLineStart.Y = pfLineStart.Y - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY;
                      pfLineEnd.Y = pfLineEnd.Y + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY;
                    }
                    else if (pfLineStart.Y < pfLineEnd.Y)
                    {
                      pfLineStart.Y = pfLineStart.Y + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY;
                      pfLineEnd.Y = pfLineEnd.Y - (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY;
                    }

                    // Sets X to dAA_X·column + dBorderX, so the segment sits on the framed grid
                    // line. For example, column 3 with a 76 px pitch gives x = 248.
                    pfLineStart.X += (float)((float)m_Panel_LocalVar.PanelTestTool_Var.dAA_X * patternData.StartX[i] + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX - pfLineStart.X);
                    pfLineEnd.X += (float)((float)m_Panel_LocalVar.PanelTestTool_Var.dAA_X * patternData.EndX[i] + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX - pfLineEnd.X);
                    // An interior vertical segment is drawn with the centre limit in x pixels as
                    // its thickness.
                    drawLinePen = new Pen(Color.LightBlue, dcenterH);
                  }
                }
                // Each segment is drawn with the most recently assigned pen, which may come from
                // an earlier iteration.
                gGraphics.DrawLine(drawLinePen, pfLineStart, pfLineEnd);
              }
            }
            else
            {
              // SpecialStyle segments get no border adjustment and always use the 8 px pen.
              for (int i = 0; i < patternData.iNumber.Count; i++)
              {
                // Convert the coordinate of point to the real size on bitmap
                pfLineStart = new PointF(
                    (float)((2 * patternData.StartX[i] - 1) / ((iGridX - 2) * 2)) * (szDrawPanelSize.Width - 1),
                    (float)((2 * patternData.StartY[i] - 1) / ((iGridY - 2) * 2)) * (szDrawPanelSize.Height - 1));
                // Positions use (2·index - 1) / ((iGrid - 2)·2) of the size - 1 instead of index /
                // (iGrid - 1). The cast wraps the whole quotient, so the division is done in the
                // element type of StartX/StartY before any conversion to float.
                pfLineEnd = new PointF(
                    (float)((2 * patternData.EndX[i] - 1) / ((iGridX - 2) * 2)) * (szDrawPanelSize.Width - 1),
                    (float)((2 * patternData.EndY[i] - 1) / ((iGridY - 2) * 2)) * (szDrawPanelSize.Height - 1));

                gGraphics.DrawLine(drawLinePen, pfLineStart, pfLineEnd);
              }
            }
          }
          else
          {
            // In DotStyle, only the start point of each item is drawn as a filled ellipse; the end
            // coordinates are not read.
            for (int i = 0; i < patternData.iNumber.Count; i++)
            {
              // Convert the coordinate of point to the real size on bitmap
              pfLineStart = new PointF(
                  (float)patternData.StartX[i] / (iGridX - 1) * (szDrawPanelSize.Width - 1),
                  (float)patternData.StartY[i] / (iGridY - 1) * (szDrawPanelSize.Height - 1));
              // Corner dots move diagonally inward by half the border on both axes, into the gray
              // corner square.
              if (patternData.StartX[i] == 0 && patternData.StartY[i] == 0) //LeftUp
              {
                  pfLineStart.X += (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX / 2;
                  pfLineStart.Y += (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY / 2;
              }
              else if (patternData.StartX[i] == 0 && patternData.StartY[i] == (iGridY - 1))//LeftDown
              {
                  pfLineStart.X += (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX / 2;
                  pfLineStart.Y -= (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY / 2;
              }
              else if (patternData.StartX[i] == (iGridX - 1) && patternData.StartY[i] == 0)//RightUp
              {
                  pfLineStart.X -= (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX / 2;
                  pfLineStart.Y += (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY / 2;
              }
              else if (patternData.StartX[i] == (iGridX - 1) && patternData.StartY[i] == (iGridY - 1))//RightDown
              {
                  pfLineStart.X -= (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX / 2;
                  pfLineStart.Y -= (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY / 2;
              }
              else
              {
                // Non-corner edge dots move inward by half the border only on the axis of the edge
                // they lie on.
                if (patternData.StartX[i] == 0)
                  pfLineStart.X += (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX / 2;
                if (patternData.StartX[i] == (iGridX - 1))
                  pfLineStart.X -= (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX / 2;
                if (patternData.StartY[i] == 0)
                  pfLineStart.Y += (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY / 2;
                if (patternData.StartY[i] == (iGridY - 1))
                  pfLineStart.Y -= (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY / 2;
              }
              // Interior rows snap to the framed grid line dAA_Y·row + dBorderY, replacing the
              // unframed position.
              if (patternData.StartY[i] > 0 && patternData.StartY[i] < (iGridY - 1))
              {
                pfLineStart.Y += (float)((float)m_Panel_LocalVar.PanelTestTool_Var.dAA_Y * patternData.StartY[i] + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY - pfLineStart.Y);
              }
              // Interior columns snap to the framed grid line in the same way, using dAA_X.
              if (patternData.StartX[i] > 0 && patternData.StartX[i] < (iGridX - 1))
              {
                pfLineStart.X += (float)((float)m_Panel_LocalVar.PanelTestTool_Var.dAA_X * patternData.StartX[i] + (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX - pfLineStart.X);
              }
              // Any dot on an outer row or column gets the edge-limit ellipse (dedgeH × dedgeV)
              // centred on the point; interior dots get the centre-limit ellipse. For example, a
              // 30 × 30 px ellipse centred at (10, 10) has its top-left corner at (-5, -5).
              if (patternData.StartX[i] == 0 || patternData.StartX[i] == (iGridX - 1) || patternData.StartY[i] == 0 || patternData.StartY[i] == (iGridY - 1))
              {
                gGraphics.FillEllipse(System.Drawing.Brushes.LightBlue, pfLineStart.X - dedgeH / 2, pfLineStart.Y - dedgeV / 2, dedgeH, dedgeV);
              }
              else
              {
                gGraphics.FillEllipse(System.Drawing.Brushes.LightBlue, pfLineStart.X - dcenterH / 2, pfLineStart.Y - dcenterV / 2, dcenterH, dcenterV);
              }
            }
          }
        }
        else
        {
          // Other machines recompute the border from the full bitmap size rather than size - 1,
          // which overwrites the stored value. For example, 801 / 80 × 2 gives 20.025 px.
          m_Panel_LocalVar.PanelTestTool_Var.dBorderX = szDrawPanelSize.Width / dPanelWidth  * deBorderWidth;
          m_Panel_LocalVar.PanelTestTool_Var.dBorderY = szDrawPanelSize.Height / dPanelHeight * deBorderHeight;
          double dRatioX, dRatioY;
          // Pixels per DPS unit between the golden corners: X uses RightTopX - LeftTopX and Y uses
          // RightDownY - RightTopY. For example, corners at 5 and 85 give 800 / 80 = 10 px per
          // unit. This is used only when _isLoadDPSGolden is set.
          dRatioX = (float)(szDrawPanelSize.Width - 1) / (_dRightTopX - _dLeftTopX);
          dRatioY = (float)(szDrawPanelSize.Height - 1) / (_dRightDownY - _dRightTopY);
          if (patternData.PatternStyle != Pattern_Style.DotStyle)
          {
            // An 8 px starting pen. The circle and line branches below replace it before every
            // draw.
            drawLinePen = new Pen(Color.LightBlue, 8);
            for (int i = 0; i < patternData.iNumber.Count; i++)
            {
              // A circle item is drawn as an ellipse sized by the horizontal span from start to
              // end, and then skips the segment logic.
              if (patternData.isDrawingCircle == true)
              {
                drawLinePen = new Pen(Color.LightBlue, 3);
                // These points scale by the full Width/Height and subtract 1 from y after scaling,
                // unlike the (size - 1) scaling used elsewhere in this method.
                pfLineStart = new PointF(
                    (float)patternData.StartX[i] / (iGridX - 1) * szDrawPanelSize.Width,
                    (float)patternData.StartY[i] / (iGridY - 1) * szDrawPanelSize.Height - 1);
                pfLineEnd = new PointF(
                    (float)patternData.EndX[i] / (iGridX - 1) * szDrawPanelSize.Width,
                    (float)patternData.EndY[i] / (iGridY - 1) * szDrawPanelSize.Height - 1);
                float r1, r2;
                // r1 is the horizontal span in pixels and becomes the ellipse width. r2 is used
                // only to place the centre vertically.
                r1 = Math.Abs(pfLineStart.X - pfLineEnd.X);
                r2 = Math.Abs(pfLineStart.Y - pfLineEnd.Y);

                double r3, r4;
                // Converting r1 to mm and back into y pixels makes a round figure in mm look round
                // on a non-square bitmap. For example, on 801×601 px for 80×60 mm, r1 = 200 gives
                // r3 ≈ 19.98 mm and r4 ≈ 200.1 px.
                r3 = m_Panel_LocalVar.PanelTestTool_Var.SettingVar.dWidth / szDrawPanelSize.Width * r1;
                r4 = r3 * szDrawPanelSize.Height / m_Panel_LocalVar.PanelTestTool_Var.SettingVar.dHeight;

                float cx, cy;
                // The centre is the truncated start plus half the span, so it sits midway only
                // when the start is the upper-left of the two points.
                cx = ((int)(pfLineStart.X) + r1 / 2);
                cy = ((int)(pfLineStart.Y) + r2 / 2);

                // draw ellipse
                gGraphics.DrawEllipse(drawLinePen, cx - r1 / 2, cy - (float)r4 / 2, r1, (float)r4);
                // The continue skips the segment logic for this item. It does not change the
                // outcome, since the else branch would not run anyway.
                continue;
              }
              //畫線段樣式
              else
              {
                // In old-style indentation the pen depends on orientation. Vertical segments use
                // the x limits, horizontal ones the y limits, and an outer column or row selects
                // the edge limit over the centre limit.
                if (!bIsNewSunUpIndentation)
                {
                  //將頭尾的經線與緯度線
                  if (patternData.StartX[i] == patternData.EndX[i]) //直線
                  {
                    if ((patternData.StartX[i] == 0) || (patternData.StartX[i] == (iGridX - 1)))
                    {
                      drawLinePen = new Pen(Color.LightBlue, dedgeH);
                    }
                    else
                    {
                      drawLinePen = new Pen(Color.LightBlue, dcenterH);
                    }
                  }
                  else if (patternData.StartY[i] == patternData.EndY[i]) //水平線
                  {
                    if ((patternData.StartY[i] == 0) || (patternData.StartY[i] == (iGridY - 1)))
                    {
                      drawLinePen = new Pen(Color.LightBlue, dedgeV);
                    }
                    else
                    {
                      drawLinePen = new Pen(Color.LightBlue, dcenterV);
                    }
                  }
                  else
                  {
                    // Diagonal segments get round caps and joins, so the thick ends extend by half
                    // the pen width as semicircles instead of ending square.
                    drawLinePen = new Pen(Color.LightBlue, dLineWidth);
                    drawLinePen.SetLineCap(System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.DashCap.Flat);
                    drawLinePen.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
                  }
                  // Points are either grid indices mapped to size - 1 or DPS panel positions
                  // offset by the golden left-top corner. For example, with LeftTopX 5 and 10 px
                  // per unit, X = 45 maps to 400 px. dLeftTopX and _dLeftTopX both hold
                  // setting.dLeftTopX.
                  if (!_isLoadDPSGolden)
                  {
                    // Convert the coordinate of point to the real size on bitmap
                    pfLineStart = new PointF(
                        (float)patternData.StartX[i] / (iGridX - 1) * (szDrawPanelSize.Width - 1),
                        (float)patternData.StartY[i] / (iGridY - 1) * (szDrawPanelSize.Height - 1));
                    pfLineEnd = new PointF(
                        (float)patternData.EndX[i] / (iGridX - 1) * (szDrawPanelSize.Width - 1),
                        (float)patternData.EndY[i] / (iGridY - 1) * (szDrawPanelSize.Height - 1));
                  }
                  else
                  {
                    pfLineStart = new PointF(
                        ((float)patternData.StartX[i] - (float)dLeftTopX) * (float)dRatioX,
                        ((float)patternData.StartY[i] - (float)dLeftTopY) * (float)dRatioY);
                    pfLineEnd = new PointF(
                        ((float)patternData.EndX[i] - (float)dLeftTopX) * (float)dRatioX,
                        ((float)patternData.EndY[i] - (float)dLeftTopY) * (float)dRatioY);
                  }
                  // Old-style segments are drawn without any border inset.
                  gGraphics.DrawLine(drawLinePen, pfLineStart, pfLineEnd);
                }
                //一代新舊薄膜面預壓線段樣式, 額外加上邊界線
                else
                {
                  // New-style segments are mapped the same way, and then each end is moved off the
                  // border or into the framed layout.
                  if (!_isLoadDPSGolden)
                  {
                    // Convert the coordinate of point to the real size on bitmap
                    pfLineStart = new PointF(
                        (float)patternData.StartX[i] / (iGridX - 1) * (szDrawPanelSize.Width - 1),
                        (float)patternData.StartY[i] / (iGridY - 1) * (szDrawPanelSize.Height - 1));
                    pfLineEnd = new PointF(
                        (float)patternData.EndX[i] / (iGridX - 1) * (szDrawPanelSize.Width - 1),
                        (float)patternData.EndY[i] / (iGridY - 1) * (szDrawPanelSize.Height - 1));
                  }
                  else
                  {
                    pfLineStart = new PointF(
                        ((float)patternData.StartX[i] - (float)dLeftTopX) * (float)dRatioX,
                        ((float)patternData.StartY[i] - (float)dLeftTopY) * (float)dRatioY);
                    pfLineEnd = new PointF(
                        ((float)patternData.EndX[i] - (float)dLeftTopX) * (float)dRatioX,
                        ((float)patternData.EndY[i] - (float)dLeftTopY) * (float)dRatioY);
                  }

                  //將頭尾的經線與緯度線
                  if (patternData.StartX[i] == patternData.EndX[i]) //直線
                  {
                    // Pen selection matches the old-style branch, and the choice is made from the
                    // grid indices before the end points are adjusted.
                    if ((patternData.StartX[i] == 0) || (patternData.StartX[i] == (iGridX - 1)))
                    {
                      drawLinePen = new Pen(Color.LightBlue, dedgeH);
                    }
                    else
                    {
                      drawLinePen = new Pen(Color.LightBlue, dcenterH);
                    }
                  }
                  else if (patternData.StartY[i] == patternData.EndY[i]) //水平線
                  {
                    if ((patternData.StartY[i] == 0) || (patternData.StartY[i] == (iGridY - 1)))
                    {
                      drawLinePen = new Pen(Color.LightBlue, dedgeV);
                    }
                    else
                    {
                      drawLinePen = new Pen(Color.LightBlue, dcenterV);
                    }
                  }
                  else
                  {
                    drawLinePen = new Pen(Color.LightBlue, dLineWidth);
                    drawLinePen.SetLineCap(System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.DashCap.Flat);
                    drawLinePen.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
                  }
                  // Start points on an outer column or row move inward by half the border. A
                  // corner start is adjusted on both axes.
                  if (patternData.StartX[i] == 0)
                    pfLineStart.X += (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX / 2;
                  if (patternData.StartX[i] == (iGridX - 1))
                    pfLineStart.X -= (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX / 2;
                  if (patternData.StartY[i] == 0)
                    pfLineStart.Y += (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY / 2;
                  if (patternData.StartY[i] == (iGridY - 1))
                    pfLineStart.Y -= (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY / 2;
                  // Interior start rows are placed at index / (iGridY - 1) × (Height - 1 -
                  // dBorderY) + dBorderY / 2. The division happens in StartY's element type before
                  // the cast.
                  if (patternData.StartY[i] > 0 && patternData.StartY[i] < (iGridY - 1))
                  {
                    pfLineStart.Y += (float)(patternData.StartY[i] / (iGridY - 1) * (szDrawPanelSize.Height - 1 - m_Panel_LocalVar.PanelTestTool_Var.dBorderY)) - pfLineStart.Y;
                    pfLineStart.Y += (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY / 2;
                  }
                  // Interior start columns use the same rule with the width and dBorderX.
                  if (patternData.StartX[i] > 0 && patternData.StartX[i] < (iGridX - 1))
                  {
                    pfLineStart.X += (float)(patternData.StartX[i] / (iGridX - 1) * (szDrawPanelSize.Width - 1 - m_Panel_LocalVar.PanelTestTool_Var.dBorderX)) - pfLineStart.X;
                    pfLineStart.X += (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX / 2;
                  }
                  // End points are adjusted by the same rules as the start points, so both ends of
                  // a segment stay consistent.
                  if (patternData.EndX[i] == 0)
                    pfLineEnd.X += (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX / 2;
                  if (patternData.EndX[i] == (iGridX - 1))
                    pfLineEnd.X -= (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX / 2;
                  if (patternData.EndY[i] == 0)
                    pfLineEnd.Y += (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY / 2;
                  if (patternData.EndY[i] == (iGridY - 1))
                    pfLineEnd.Y -= (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY / 2;
                  if (patternData.EndY[i] > 0 && patternData.EndY[i] < (iGridY - 1))
                  {
                    pfLineEnd.Y += (float)(patternData.EndY[i] / (iGridY - 1) * (szDrawPanelSize.Height - 1 - m_Panel_LocalVar.PanelTestTool_Var.dBorderY)) - pfLineEnd.Y;
                    pfLineEnd.Y += (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY / 2;
                  }
                  if (patternData.EndX[i] > 0 && patternData.EndX[i] < (iGridX - 1))
                  {
                    pfLineEnd.X += (float)(patternData.EndX[i] / (iGridX - 1) * (szDrawPanelSize.Width - 1 - m_Panel_LocalVar.PanelTestTool_Var.dBorderX)) - pfLineEnd.X;
                    pfLineEnd.X += (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX / 2;
                  }
                  // Drawn with the pen chosen above; the adjustments change only the positions.
                  gGraphics.DrawLine(drawLinePen, pfLineStart, pfLineEnd);
                }
              }
            }
          }
          else
          {
            // For dots on other machines, old-style indentation places each dot at its mapped
            // position without any border inset.
            if (!bIsNewSunUpIndentation)
            {
              //圓點直徑
              float dotXsize = 10.0f, dotYsize = 10.0f;
              dotXsize = (float)((decimal)dCenterLimit * (szDrawPanelSize.Width / Convert.ToDecimal(_dPanelWidth)));
              dotYsize = (float)((decimal)dCenterLimit * (szDrawPanelSize.Height / Convert.ToDecimal(_dPanelHeight)));
              dotXsize = dotXsize * 2;
              dotYsize = dotYsize * 2;
              drawLinePen = new Pen(Color.LightBlue, 8);
              // Each item contributes one dot at its start point; end coordinates are not read.
              for (int i = 0; i < patternData.iNumber.Count; i++)
              {
                // The grid-index or DPS mapping matches the one used for segments; the DPS path
                // reads _dLeftTopX/_dLeftTopY.
                if (!_isLoadDPSGolden)
                {
                  pfLineStart = new PointF(
                      (float)patternData.StartX[i] / (iGridX - 1) * (szDrawPanelSize.Width - 1),
                      (float)patternData.StartY[i] / (iGridY - 1) * (szDrawPanelSize.Height - 1));
                }
                else
                {
                  pfLineStart = new PointF(
                      ((float)patternData.StartX[i] - (float)_dLeftTopX) * (float)dRatioX,
                      ((float)patternData.StartY[i] - (float)_dLeftTopY) * (float)dRatioY);
                }

                // Dots on outer rows or columns use the edge-limit ellipse, and interior dots use
                // the centre-limit ellipse, both centred on the point.
                if ((patternData.StartX[i] == 0) || (patternData.StartX[i] == (iGridX - 1)) ||
                    (patternData.StartY[i] == 0) || (patternData.StartY[i] == (iGridY - 1)))
                {
                  gGraphics.FillEllipse(System.Drawing.Brushes.LightBlue, pfLineStart.X - dedgeH / 2, pfLineStart.Y - dedgeV / 2, dedgeH, dedgeV);
                }
                else
                {
                  gGraphics.FillEllipse(System.Drawing.Brushes.LightBlue, pfLineStart.X - dcenterH / 2, pfLineStart.Y - dcenterV / 2, dcenterH, dcenterV);
                }
              }
            }
            //一代新舊薄膜面預壓 Pattern_Style.DotStyle 時, 額外加上邊緣
            else
            {
              // New-style dots apply the same half-border inset and interior rescaling that
              // new-style segments apply to their start point.
              for (int i = 0; i < patternData.iNumber.Count; i++)
              {
                if (!_isLoadDPSGolden)
                {
                  // Convert the coordinate of point to the real size on bitmap
                  pfLineStart = new PointF(
                      (float)patternData.StartX[i] / (iGridX - 1) * (szDrawPanelSize.Width - 1),
                      (float)patternData.StartY[i] / (iGridY - 1) * (szDrawPanelSize.Height - 1));
                }
                else
                {
                  pfLineStart = new PointF(
                      ((float)patternData.StartX[i] - (float)_dLeftTopX) * (float)dRatioX,
                      ((float)patternData.StartY[i] - (float)_dLeftTopY) * (float)dRatioY);
                }

                // add border line
                if (patternData.StartX[i] == 0)
                  pfLineStart.X += (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX / 2;
                // On the last column the dot moves left by half the border; on the first column,
                // just above, it moves right.
                if (patternData.StartX[i] == (iGridX - 1))
                  pfLineStart.X -= (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX / 2;
                if (patternData.StartY[i] == 0)
                  pfLineStart.Y += (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY / 2;
                // On the last row the dot moves up by half the border; on the top row, just above,
                // it moves down.
                if (patternData.StartY[i] == (iGridY - 1))
                  pfLineStart.Y -= (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY / 2;
                // add border ratio
                if (patternData.StartY[i] > 0 && patternData.StartY[i] < (iGridY - 1))
                {
                  // Interior rows are rescaled into Height - 1 - dBorderY plus a half-border
                  // offset. The quotient is computed in StartY's element type.
                  pfLineStart.Y += (float)(patternData.StartY[i] / (iGridY - 1) * (szDrawPanelSize.Height - 1 - m_Panel_LocalVar.PanelTestTool_Var.dBorderY)) - pfLineStart.Y;
                  pfLineStart.Y += (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderY / 2;
                }
                if (patternData.StartX[i] > 0 && patternData.StartX[i] < (iGridX - 1))
                {
                  // Interior columns are rescaled the same way along the width.
                  pfLineStart.X += (float)(patternData.StartX[i] / (iGridX - 1) * (szDrawPanelSize.Width - 1 - m_Panel_LocalVar.PanelTestTool_Var.dBorderX)) - pfLineStart.X;
                  pfLineStart.X += (float)m_Panel_LocalVar.PanelTestTool_Var.dBorderX / 2;
                }
                // 3.5" ,5.5"預壓,特別處理 GRR 圓點框
                if (patternData.StartX[i] == 0 || patternData.StartX[i] == (iGridX - 1) ||
                    patternData.StartY[i] == 0 || patternData.StartY[i] == (iGridY - 1))
                {
                  // Edge dots use the edge-limit size, taken from the already inset positions.
                  gGraphics.FillEllipse(System.Drawing.Brushes.LightBlue, pfLineStart.X - dedgeH / 2, pfLineStart.Y - dedgeV / 2, dedgeH, dedgeV);
                }
                else
                {
                  // Interior dots use the centre-limit size.
                  gGraphics.FillEllipse(System.Drawing.Brushes.LightBlue, pfLineStart.X - dcenterH / 2, pfLineStart.Y - dcenterV / 2, dcenterH, dcenterV);
                }
              }
            }
          }
        }
      }
      // The Graphics is disposed by the using block; the bitmap goes back to the caller still
      // open.
      return tempBitmap;
    }

    #endregion
  }
}
