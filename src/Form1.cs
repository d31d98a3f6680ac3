/*
 * Handles pointer input for five floating tool panels (axis flip, stamps, colour adjustment, RGB
 * sliders) and for a modal mesh-distortion editor on the picture in Data[0]. Each panel has a
 * state of 1 or 2 in its *_Set field, a movable origin, and a 32 by 14 launcher zone whose y moves
 * up by squared_y. The handlers share the pointer fields mx, my and mouseoff, and reuse x1, y1, x2
 * and y2 as the rectangle of the zone under test. fclick holds 0 when no panel is being dragged,
 * or 2 to 5 for the axis, stamp, colour and slider panel being moved, and it gates every panel's
 * buttons. Most buttons act only on the pass where mouseoff is true, while the stamp and
 * palette-page buttons act on press.
 */
using System.Windows.Forms;
using System.Drawing;
using Microsoft.WindowsCE.Forms;

namespace vspainter
{
    // do NOT change this class name, because it will used forever as the main windows class
    public partial class Form1 : System.Windows.Forms.Form
    {
        /////////////////////////////////////////////////////////////////
        /////////////////////// Axis Zoom ///////////////////////////////
        /////////////////////////////////////////////////////////////////
        private void Show_Axis_Zone()
        {
            // The launcher is tested only when no zoom window is active, the panel is in state 1
            // and fullscreen mode is off.
            if ((Zoom_Windows_Nothing == 0) && (Axis_Set == 1) && (!fullscreen_mode))
            {
                x1 = PPOS_Axis_Min_X;
                // Moving up by squared_y keeps the launcher in the same place relative to the
                // bottom of a shorter canvas, for example 80 pixels higher when squared_y is 80.
                y1 = PPOS_Axis_Min_Y - squared_y;
                x2 = PPOS_Axis_Min_X + 32;
                y2 = PPOS_Axis_Min_Y + 14 - squared_y;
                // Every hit test in this file follows the same pattern: pass the rectangle to
                // Check_Zone, then accept the pointer only if i_exit is still 0 and mx, my fall
                // inside the rectangle, edges included.
                Check_Zone(x1, y1, x2, y2);
                if ((i_exit == 0) && (mx >= x1) && (mx <= x2) && (my >= y1) && (my <= y2))
			    {
				    if (mouseoff)        // true if mouse off is detected
				    {
				        Axis_Set = 2;
				    }
				    // The jump flag is raised while the pointer is pressed on the zone as well as
				    // on release, but only the release changes the panel state.
				    Axis_Windows_jump = 1;
			    }
            }
            // This test comes after the launcher branch, so the release that switches Axis_Set to
            // 2 also runs the open panel's handling in the same call. That handling has no
            // fullscreen check.
            if ((Zoom_Windows_Nothing == 0) && (Axis_Set == 2) && (Zoom_Windows_Nothing == 0))
            {
                // The close box is 13 by 9 pixels near the top right of the panel. Releasing on it
                // returns the panel to state 1.
                x1 = Axis_Windows_X + 31;
                y1 = Axis_Windows_Y + 1;
                x2 = Axis_Windows_X + 44;
                y2 = Axis_Windows_Y + 10;
                Check_Zone(x1, y1, x2, y2);
                if ((i_exit == 0) && (mx >= x1) && (mx <= x2) && (my >= y1) && (my <= y2))
                {
			        if (mouseoff)
                    {
                        Axis_Set = 1;
                    }
                    Axis_Windows_jump = 1;
                }

				// A release ends any drag in progress by clearing fclick. This must happen before
				// the title-bar test so that a drag stops when the pointer is lifted.
				if (mouseoff)
				{
					fclick = 0;
				}
				Check_Zone_Windows(Axis_Windows_X, Axis_Windows_Y, Axis_Windows_X + PPOS_Axis_Win_Size_X, Axis_Windows_Y + PPOS_Axis_Win_Size_Y);
				x1 = Axis_Windows_X + 2;
				y1 = Axis_Windows_Y + 2;
				x2 = Axis_Windows_X + 43;
				y2 = Axis_Windows_Y + 14;
				// The title bar is the strip from x+2 to x+43 and from y+2 to y+14. Pressing on it
				// starts a drag of this panel.
				Check_Zone(x1, y1, x2, y2);
                if (i_exit == 0)
                {
                    // While fclick is 2, the panel origin follows the pointer minus the grab
                    // offset. For example, a grab at mx 110 on a title bar starting at 102 stores
                    // an offset of 8, so mx 150 moves Axis_Windows_X to 142 and the bar to 144.
                    if (fclick == 2)
                    {
                        Axis_Windows_X = mx - Axis_Windows_Move_X;
                        Axis_Windows_Y = my - Axis_Windows_Move_Y;
                        Axis_Windows_jump = 1;
                    }
					if ((mx >= x1) && (mx <= x2) && (my >= y1) && (my <= y2))
					{
						// The grab offset is recorded only on the first pass of a drag. Later
						// passes keep the offset fixed, so the panel does not jump under the
						// pointer.
						if (fclick == 0)
						{
							Axis_Windows_Move_X = mx - x1;
							Axis_Windows_Move_Y = my - y1;
						}
						fclick = 2;
						Axis_Windows_jump = 1;
					}
                }
				// The panel's buttons respond only when no panel drag is active, so dragging
				// across them does not trigger them.
				if (fclick == 0)
				{
					x1 = Axis_Windows_X + 6;
					y1 = Axis_Windows_Y + 24;
					x2 = Axis_Windows_X + 19;
					y2 = Axis_Windows_Y + 37;
					Check_Zone(x1, y1, x2, y2);
                    if (i_exit == 0 && (mx >= x1) && (mx <= x2) && (my >= y1) && (my <= y2))
					{
						if (mouseoff)
						{
							// Left button of the top row. On release, control passes to
							// Show_Axis_Select_ZoneX.
							Show_Axis_Select_ZoneX();
						}
						Axis_Windows_jump = 1;
					}
					x1 = Axis_Windows_X + 22;
					y1 = Axis_Windows_Y + 24;
					x2 = Axis_Windows_X + 36;
					y2 = Axis_Windows_Y + 37;
					Check_Zone(x1, y1, x2, y2);
                    if (i_exit == 0 && (mx >= x1) && (mx <= x2) && (my >= y1) && (my <= y2))
					{
						if (mouseoff)
						{
							Show_Axis_Select_ZoneY();
						}
						Axis_Windows_jump = 1;
					}
					x1 = Axis_Windows_X + 6;
					y1 = Axis_Windows_Y + 66;
					x2 = Axis_Windows_X + 19;
					y2 = Axis_Windows_Y + 79;
					Check_Zone(x1, y1, x2, y2);
                    if (i_exit == 0 && (mx >= x1) && (mx <= x2) && (my >= y1) && (my <= y2))
					{
						if (mouseoff)
						{
							// Mirrors the working buffer left to right, then pushes the result to
							// the painter screen.
							VsGraph.VsBufferFlipX();
                            WriteToPainterScreen();
						}
						Axis_Windows_jump = 1;
					}
					x1 = Axis_Windows_X + 22;
					y1 = Axis_Windows_Y + 66;
					x2 = Axis_Windows_X + 36;
					y2 = Axis_Windows_Y + 79;
					Check_Zone(x1, y1, x2, y2);
                    if (i_exit == 0 && (mx >= x1) && (mx <= x2) && (my >= y1) && (my <= y2))
				    {
					    if (mouseoff)
					    {
						    int color;
						    // Vertical flip, copied from the raw picture in Data[0]. Here j is the
						    // column (0 to 239) and i is the row, so the full 240 by 320 canvas is
						    // mirrored top to bottom.
						    if (squared_y == 0)
						    {
							    for (int i=0; i<320; i++)
							    {
								    for (int j=0; j<240; j++) 
								    {
									    color = VsGraph.VsGetPixelFromSpriteRaw(Data[0], j,i);
									    // Row i goes to row 319 - i, an exact mirror.
									    VsGraph.VsPutPixel(j,319 - i, color);
								    }
							    }
						    }
						    // When squared_y is 80, the canvas is 240 rows tall, so row i goes to
						    // 239 - i. For example, row 0 lands on row 239.
						    if (squared_y == 80) 
						    {
							    for (int i=0; i<240; i++)
							    {
								    for (int j=0; j<240; j++) 
								    {
									    color = VsGraph.VsGetPixelFromSpriteRaw(Data[0], j,i);
									    VsGraph.VsPutPixel(j, 239 - i, color);
								    }
							    }
						    }
                            // WriteToPainterScreen runs even when squared_y is neither 0 nor 80.
                            // In that case no pixel has been copied.
                            WriteToPainterScreen();
					    }
					    Axis_Windows_jump = 1;
				    }

					x1 = Axis_Windows_X + 6;
					y1 = Axis_Windows_Y + 45;
					x2 = Axis_Windows_X + 19;
					y2 = Axis_Windows_Y + 58;
					Check_Zone(x1, y1, x2, y2);
                    if (i_exit == 0 && (mx >= x1) && (mx <= x2) && (my >= y1) && (my <= y2))
					{
						// Each release on this button flips Axis_SX between true and false. The
						// pass where the pointer is only pressed changes nothing but the jump
						// flag.
						if (Axis_SX == false)
						{
							if (mouseoff)
							{
								Axis_SX = true;
							}
						}
						else
						{
							if (mouseoff)
							{
								Axis_SX = false;
							}
						}
						Axis_Windows_jump = 1;
					}
					x1 = Axis_Windows_X + 22;
					y1 = Axis_Windows_Y + 45;
					x2 = Axis_Windows_X + 36;
					y2 = Axis_Windows_Y + 58;
					Check_Zone(x1, y1, x2, y2);
                    if (i_exit == 0 && (mx >= x1) && (mx <= x2) && (my >= y1) && (my <= y2))
				    {
					    // This is the same release toggle as the button to its left, applied to
					    // Axis_SY.
					    if (Axis_SY == false)
					    {
						    if (mouseoff)
						    {
							    Axis_SY = true;
						    }
					    }
					    else
					    {
						    if (mouseoff)
						    {
							    Axis_SY = false;
						    }
					    }
					    Axis_Windows_jump = 1;
				    }
                }
            }
        }

        /////////////////////////////////////////////////////////////////
        /////////////////////// Stamp Zoom //////////////////////////////
        /////////////////////////////////////////////////////////////////
        private void Show_Stamp_Zone()
        {
            // This is the stamp panel, with state in W3_Set and fclick value 3. Its launcher
            // follows the same rules as the axis panel.
            if ((Zoom_Windows_Nothing == 0) && (W3_Set == 1) && (!fullscreen_mode))
            {
                x1 = PPOS_Stamp_Min_X;
                y1 = PPOS_Stamp_Min_Y - squared_y;
                x2 = PPOS_Stamp_Min_X + 32;
                y2 = PPOS_Stamp_Min_Y + 14 - squared_y;
                Check_Zone(x1, y1, x2, y2);
                if ((i_exit == 0) && (mx >= x1) && (mx <= x2) && (my >= y1) && (my <= y2))
                {
                    if (mouseoff)
                    {
                        W3_Set = 2;
                    }
                    W3_Windows_jump = 1;
                }

            }
            if ((Zoom_Windows_Nothing == 0) && (W3_Set == 2) && (Zoom_Windows_Nothing == 0))
            {
                // The close box for this wider panel spans x+42 to x+57.
                x1 = W3_Windows_X + 42;
                y1 = W3_Windows_Y + 1;
                x2 = W3_Windows_X + 57;
                y2 = W3_Windows_Y + 10;
                Check_Zone(x1, y1, x2, y2);
                if ((i_exit == 0) && (mx >= x1) && (mx <= x2) && (my >= y1) && (my <= y2))
                {
                    if (mouseoff)
                    {
                        W3_Set = 1;
                    }
                    W3_Windows_jump = 1;
                }
				if (mouseoff)
				{
					fclick = 0;
				}
                Check_Zone_Windows(W3_Windows_X, W3_Windows_Y, W3_Windows_X + PPOS_Stamp_Win_Size_X, W3_Windows_Y + PPOS_Stamp_Win_Size_Y);
				x1 = W3_Windows_X + 2;
				y1 = W3_Windows_Y + 2;
				x2 = W3_Windows_X + 55;
				y2 = W3_Windows_Y + 14;
				Check_Zone(x1, y1, x2, y2);
                if (i_exit == 0)
                {
                    // This follows the same drag scheme as the axis panel, using the grab offset
                    // in W3_Windows_Move_X and W3_Windows_Move_Y.
                    if (fclick == 3)
                    {
                        W3_Windows_X = mx - W3_Windows_Move_X;
                        W3_Windows_Y = my - W3_Windows_Move_Y;
                        W3_Windows_jump = 1;
                    }
					if ((mx >= x1) && (mx <= x2) && (my >= y1) && (my <= y2))
					{
						if (fclick == 0)
						{
							W3_Windows_Move_X = mx - x1;
							W3_Windows_Move_Y = my - y1;
						}
						fclick = 3;
						W3_Windows_jump = 1;
					}
                }
                if (fclick == 0)
                {
                    x1 = W3_Windows_X + 30;
                    y1 = W3_Windows_Y + 17;
                    x2 = W3_Windows_X + 50;
                    y2 = W3_Windows_Y + 30;
                    Check_Zone(x1, y1, x2, y2);
                    if (i_exit == 0 && (mx >= x1) && (mx <= x2) && (my >= y1) && (my <= y2))
                    {
                        if (mouseoff)
                        {
                            // A 20 by 13 button under the title bar. On release, it hands control
                            // to Show_Stamp_Select_Location.
                            Show_Stamp_Select_Location();
                        }
                        W3_Windows_jump = 1;
                    }
                    x1 = W3_Windows_X + 7;
                    y1 = W3_Windows_Y + 41;
                    x2 = W3_Windows_X + 20;
                    y2 = W3_Windows_Y + 54;
                    Check_Zone(x1, y1, x2, y2);
                    if (i_exit == 0 && (mx >= x1) && (mx <= x2) && (my >= y1) && (my <= y2))
                    {
                        // The six stamp buttons form a 3 by 2 grid. Each one selects brush 80 to
                        // 85 and sets Stamp_used to 1 to 6, brush minus 79. These buttons act
                        // while pressed and do not wait for mouseoff.
                        CurrentBrush = 80;
                        Stamp_used = 1;
                        W3_Windows_jump = 1;
                    }
                    x1 = W3_Windows_X + 22;
                    y1 = W3_Windows_Y + 41;
                    x2 = W3_Windows_X + 35;
                    y2 = W3_Windows_Y + 54;
                    Check_Zone(x1, y1, x2, y2);
				    if (i_exit == 0 && (mx >= x1) && (mx <= x2) && (my >= y1) && (my <= y2))
				    {
                        CurrentBrush = 81;
                        Stamp_used = 2;
                        W3_Windows_jump = 1;
                    }
                    x1 = W3_Windows_X + 38;
                    y1 = W3_Windows_Y + 41;
                    x2 = W3_Windows_X + 52;
                    y2 = W3_Windows_Y + 54;
                    Check_Zone(x1, y1, x2, y2);
                    if (i_exit == 0 && (mx >= x1) && (mx <= x2) && (my >= y1) && (my <= y2))
                    {
                        CurrentBrush = 82;
                        Stamp_used = 3;
                        W3_Windows_jump = 1;
                    }
                    x1 = W3_Windows_X + 7;
                    y1 = W3_Windows_Y + 66;
                    x2 = W3_Windows_X + 20;
                    y2 = W3_Windows_Y + 79;
                    Check_Zone(x1, y1, x2, y2);
                    if (i_exit == 0 && (mx >= x1) && (mx <= x2) && (my >= y1) && (my <= y2))
                    {
                        CurrentBrush = 83;
                        Stamp_used = 4;
                        W3_Windows_jump = 1;
                    }
                    x1 = W3_Windows_X + 22;
                    y1 = W3_Windows_Y + 66;
                    x2 = W3_Windows_X + 36;
                    y2 = W3_Windows_Y + 79;
                    Check_Zone(x1, y1, x2, y2);
                    if (i_exit == 0 && (mx >= x1) && (mx <= x2) && (my >= y1) && (my <= y2))
                    {
                        CurrentBrush = 84;
                        Stamp_used =5;
                        W3_Windows_jump = 1;
                    }
                    x1 = W3_Windows_X + 38;
                    y1 = W3_Windows_Y + 66;
                    x2 = W3_Windows_X + 52;
                    y2 = W3_Windows_Y + 79;
                    Check_Zone(x1, y1, x2, y2);
                    if (i_exit == 0 && (mx >= x1) && (mx <= x2) && (my >= y1) && (my <= y2))
                    {
                        CurrentBrush = 85;
                        Stamp_used = 6;
                        W3_Windows_jump = 1;
                    }
                }
            }
            // This runs on every call, whatever the panel state. Once any brush below 80 is
            // current, the stamp selection is cleared to 0.
            if (CurrentBrush < 80)
            {
                Stamp_used = 0;
            }
        }

        /////////////////////////////////////////////////////////////////
        ////////////////////// Picture Distorsion ///////////////////////
        /////////////////////////////////////////////////////////////////
        private void Show_Distorsion_Zone()
        {
            // save_z and i_pick live for the whole editing loop. save_z is 1 while a mesh point is
            // picked, and i_pick is that point's index in dd_x and dd_y.
            int save_z = 0;
            int i_pick = 0;

            x1 = PPOS_Dist_Min_X;
            y1 = PPOS_Dist_Min_Y - squared_y;
            x2 = PPOS_Dist_Min_X + 32;
            y2 = PPOS_Dist_Min_Y + 14 - squared_y;
            Check_Zone(x1, y1, x2, y2);
            // dd_z is a shared field that is reused as a running index in each pass below. It is
            // reset before each pass.
            dd_z = 0;
            if ((i_exit == 0) && (mx >= x1) && (mx <= x2) && (my >= y1) && (my <= y2))
            {
                if (mouseoff)
                {
                    bool inLoop = true;
                    // On release over the launcher, the editor copies the picture into the
                    // graphics buffer and then stays in its own loop until OK or Cancel is
                    // pressed.
                    VsGraph.VsRawToBuffer(Data[0]);

                    // This builds a 9 by 9 mesh of points 30 pixels apart across and 40 pixels
                    // apart down, covering 0 to 240 by 0 to 320. Point (i, j) is stored at index i
                    // + 9j, and dd_x_t and dd_y_t keep the starting layout.
                    for (int j = 0; j < 9; j++)
                    {
                        for (int i = 0; i < 9; i++)
                        {
                            dd_x[dd_z] = i * 30;
                            dd_y[dd_z] = j * 40;
                            dd_x_t[dd_z] = i * 30;
                            dd_y_t[dd_z] = j * 40;
                            dd_z++;
                        }
                    }
                    dd_z = 0;
                    // This cuts the buffer into 64 tiles of 30 by 40 pixels, row by row. Tile i +
                    // 8j sits between mesh points i + 9j and i + 9j + 10.
                    for (int j = 0; j < 8; j++)
                    {
                        for (int i = 0; i < 8; i++)
                        {
                            DistSpr[dd_z] = VsGraph.VsGetSprite(i * 30, j * 40, 30 + i * 30, 40 + j * 40);
                            dd_z++;
                        }
                    }

				    while (inLoop)
				    {
					    dd_z = 0;
					    for (int j = 0; j <= 7; j++)
					    {
						    for (int i = 0; i <= 7; i++)
						    {
							    // Drawing every tile flat first repaints the whole area, so the
							    // distorted tiles, outlines and handles of the last pass do not
							    // remain.
							    VsGraph.VsSprite(DistSpr[dd_z], i * 30, j * 40);
							    dd_z++;
						    }
					    }
					    dd_z = 0;
					    for (int j = 0; j <= 7; j++)
					    {
						    for (int i = 0; i <= 7; i++)
						    {
							    // Each tile is warped into the quad formed by corners k, k+1, k+10
							    // and k+9 (clockwise), where k = i + 9j. For example, tile 9 (i 1,
							    // j 1) uses points 10, 11, 20 and 19. All x values are passed one
							    // pixel left, and the two lower y values one pixel up.
							    VsGraph.VsSpriteDistorsion(
								    dd_x[i + j * 9] - 1, 
								    dd_y[i + j * 9], 
								    dd_x[1 + i + j * 9] - 1,
								    dd_y[1 + i + j * 9],
								    dd_x[10 + i + j * 9] - 1, 
								    dd_y[10 + i + j * 9] - 1, 
								    dd_x[9 + i + j*9] - 1, 
								    dd_y[9 + i + j * 9] - 1, 
								    DistSpr[dd_z]);
							    dd_z++;
						    }
					    }
					    dd_z = 0;
					    for (int j = 0; j <= 7; j++)
					    {
						    for (int i = 0; i <= 7; i++)
						    {
							    // The outline uses the corner order top-left, top-right,
							    // bottom-left, bottom-right, which is not the clockwise order used
							    // for the warp.
							    Rect4point(
								    dd_x[i + j * 9],
								    dd_y[i + j * 9],
								    dd_x[1 + i + j * 9],
								    dd_y[1 + i + j * 9],
								    dd_x[9 + i+j*9],
								    dd_y[9 + i + j * 9],
								    dd_x[10 + i + j * 9],
								    dd_y[10 + i + j * 9] );
							    dd_z++;
						    }
					    }
					    dd_z = 0;
					    // Only the 7 by 7 interior points (index 10 + i + 9j) get handles, so the
					    // mesh border stays fixed to the picture edges.
					    for (int j = 0; j <= 6; j++)
					    {
						    for (int i = 0; i <= 6; i++)
						    {
							    x1 = dd_x[10 + i + j * 9] - 4;
							    y1 = dd_y[10 + i + j * 9] - 4;
							    x2 = dd_x[10 + i + j * 9] + 4;
							    y2 = dd_y[10 + i + j * 9] + 4;
							    Check_Zone(x1, y1, x2, y2);
							    // A release drops the picked point.
							    if (mouseoff)
							    {
								    save_z = 0;
								    i_pick = 0;
							    }
							    // A picked point is moved to the pointer as soon as the scan
							    // reaches any later handle, so it can be redrawn at its new place
							    // in the same pass.
							    if (save_z == 1)
							    {
								    dd_x[i_pick] = mx;
								    dd_y[i_pick] = my;
							    }
							    // A point can be picked when the pointer is within 9 pixels of it
							    // on both axes (a 4-pixel handle plus a 5-pixel margin). The first
							    // handle in scan order wins.
							    if ((save_z == 0)
								    && (mx >= x1 - 5)
								    && (mx <= x2 + 5)
								    && (my >= y1 - 5)
								    && (my <= y2 + 5))
							    {
								    if (mouseoff)
								    {
									    save_z = 0;
								    }
								    if (save_z == 0)
								    {
									    i_pick = 10 + i + j * 9;
									    save_z = 1;
								    }
							    }
							    // Each handle is drawn as an X of two lines in 0xF800, the value
							    // with only the top five (red) bits set in the 5-6-5 layout.
							    VsGraph.VsDrawLine(x1, y1, x2, y2, 0xF800);
							    VsGraph.VsDrawLine(x2, y1, x1, y2, 0xF800);
							    dd_z++;
						    }
					    }
					    if (save_z == 1)
					    {
						    dd_x[i_pick] = mx;
						    dd_y[i_pick] = my;
					    }
					    // save_z is cleared at the end of every pass. A drag therefore carries on
					    // only while the point, which was just moved to the pointer, is picked
					    // again by the 9-pixel test on the next pass.
					    save_z = 0;
					    // The OK button sits at x 202 to 239, bottom right, and acts on release.
					    x1 = 202;
					    y1 = 303 - squared_y;
					    x2 = 239;
					    y2 = 319 - squared_y;
					    Check_Zone(x1, y1, x2, y2);
					    if ((i_exit == 0)
						    && (mx >= x1)
						    && (mx <= x2)
						    && (my >= y1)
						    && (my <= y2)
						    && (mouseoff))
					    {
						    dd_z = 0;
						    for (int j = 0; j <= 7; j++)
						    {
							    for (int i = 0; i <= 7; i++)
							    {
								    // Subtracting 1 on both sides leaves each test a plain
								    // equality. A tile is drawn flat at its original place only
								    // when all four of its corners are still where the mesh
								    // started, and otherwise it is warped.
								    if ((dd_x[i + j * 9] == dd_x_t[i + j * 9]
									    && dd_y[i + j * 9] == dd_y_t[i + j * 9]
									    && dd_x[1 + i + j * 9] - 1 == dd_x_t[1 + i + j * 9] - 1
									    && dd_y[1 + i + j * 9] == dd_y_t[1 + i + j * 9]
									    && dd_x[10 + i + j * 9] - 1 == dd_x_t[10 + i + j * 9] - 1
									    && dd_y[10 + i + j * 9] - 1 == dd_y_t[10 + i + j * 9] - 1
									    && dd_x[9 + i + j * 9] - 1 == dd_x_t[9 + i + j * 9] - 1
									    && dd_y[9 + i + j * 9] - 1 == dd_y_t[9 + i + j * 9] - 1))
								    {
									    VsGraph.VsSprite(DistSpr[dd_z], dd_x[i + j * 9], dd_y[i + j * 9]);
								    }
								    else
								    {
									    VsGraph.VsSpriteDistorsion(
										    dd_x[i + j * 9] - 1, 
										    dd_y[i + j * 9], 
										    dd_x[1 + i + j * 9] - 1, 
										    dd_y[1 + i + j * 9], 
										    dd_x[10 + i + j * 9] - 1, 
										    dd_y[10 + i + j * 9] - 1, 
										    dd_x[9 + i + j * 9] - 1, 
										    dd_y[9 + i + j * 9] - 1, 
										    DistSpr[dd_z]);
								    }
								    dd_z++;
							    }
						    }
                            // Only OK writes the result to the painter screen. Cancel leaves the
                            // loop without committing.
                            WriteToPainterScreen();
						    inLoop = false;
					    }
					    // The Cancel button, at x 162 to 195, ends the loop and keeps the picture
					    // as it was.
					    x1 = 162;
					    y1 = 303 - squared_y;
					    x2 = 195;
					    y2 = 319 - squared_y;
					    Check_Zone(x1, y1, x2, y2);
					    if ((i_exit == 0)
						    && (mx >= x1)
						    && (mx <= x2)
						    && (my >= y1)
						    && (my <= y2)
						    && (mouseoff))
					    {
						    inLoop = false;
					    }
					    // The Reset button puts every mesh point back on its starting grid. The
					    // tiles themselves are never recut.
					    x1 = 2;
					    y1 = 303 - squared_y;
					    x2 = 35;
					    y2 = 313 - squared_y;
					    Check_Zone(x1, y1, x2, y2);
					    if ((i_exit == 0)
						    && (mx >= x1)
						    && (mx <= x2)
						    && (my >= y1)
						    && (my <= y2)
						    && (mouseoff))
					    {
						    dd_z = 0;
						    for (int j = 0; j < 9; j++)
						    {
							    for (int i = 0; i < 9; i++)
							    {
								    dd_x[dd_z] = i * 30;
								    dd_y[dd_z] = j * 40;
								    dd_z++;
							    }
						    }
					    }
                        // The three button images are drawn over the bottom strip each pass, then
                        // Show_Screen presents the frame.
                        VsGraph.VsSpriteAlphaChannel(GData[11], 0, 301 - squared_y);
                        VsGraph.VsSpriteAlphaChannel(GData[13], 200, 301 - squared_y);
                        VsGraph.VsSpriteAlphaChannel(GData[14], 160, 301 - squared_y);
                        Show_Screen();
				    }
            	}
            }
        }
        
        /////////////////////////////////////////////////////////////////
        ////////////////////// Color Palette ////////////////////////////
        /////////////////////////////////////////////////////////////////
        private void Show_Color_Zone()
        {
            // This is the colour panel, with state in W4_Set and fclick value 4. Its launcher
            // follows the same rules as the other panels.
            if ((Zoom_Windows_Nothing == 0) && (W4_Set == 1) && (!fullscreen_mode))
            {
                x1 = PPOS_Pal_Min_X;
                y1 = PPOS_Pal_Min_Y - squared_y;
                x2 = PPOS_Pal_Min_X + 32;
                y2 = PPOS_Pal_Min_Y + 14 - squared_y;
                Check_Zone(x1, y1, x2, y2);
                if ((i_exit == 0) && (mx >= x1) && (mx <= x2) && (my >= y1) && (my <= y2))
                {
                    if (mouseoff)
                    {
                        W4_Set = 2;
                    }
                    W4_Windows_jump = 1;
                }
            }
            if ((Zoom_Windows_Nothing == 0) && (W4_Set == 2) && (Zoom_Windows_Nothing == 0))
            {
                // The close box here starts at the panel's top edge, with no one-pixel inset.
                x1 = W4_Windows_X + 36;
                y1 = W4_Windows_Y;
                x2 = W4_Windows_X + 51;
                y2 = W4_Windows_Y + 10;
                Check_Zone(x1, y1, x2, y2);
                if ((i_exit == 0) && (mx >= x1) && (mx <= x2) && (my >= y1) && (my <= y2))
                {
                    if (mouseoff)
                    {
                        W4_Set = 1;
                    }
                    W4_Windows_jump = 1;
                }
                // A release clears fclick before the title-bar test, which ends a drag when the
                // pointer is lifted.
                if (mouseoff)
                	{
                		fclick = 0;
                	}
                Check_Zone_Windows(W4_Windows_X, W4_Windows_Y, W4_Windows_X + PPOS_Pal_Win_Size_X, W4_Windows_Y + PPOS_Pal_Win_Size_Y);
				x1 = W4_Windows_X + 1;
				y1 = W4_Windows_Y + 1;
				x2 = W4_Windows_X + 37;
				y2 = W4_Windows_Y + 15;
				Check_Zone(x1, y1, x2, y2);
                if (i_exit == 0)
                {
                    // Same drag scheme as the other panels, using the grab offset in
                    // W4_Windows_Move_X and W4_Windows_Move_Y.
                    if (fclick == 4)
                    {
                        W4_Windows_X = mx - W4_Windows_Move_X;
                        W4_Windows_Y = my - W4_Windows_Move_Y;
                        W4_Windows_jump = 1;
                    }
					if ((mx >= x1) && (mx <= x2) && (my >= y1) && (my <= y2))
					{
						if (fclick == 0)
						{
							W4_Windows_Move_X = mx - x1;
							W4_Windows_Move_Y = my - y1;
						}
						fclick = 4;
						W4_Windows_jump = 1;
					}
                }
				// The three button rectangles come from the PPOS_Color_Win_* layout fields rather
				// than literal offsets. On release, each one hands off to its Show_Adjust_*
				// routine.
				if (fclick == 0)
				{
					x1 = W4_Windows_X + PPOS_Color_Win_Lum_X1;
					y1 = W4_Windows_Y + PPOS_Color_Win_Lum_Y1;
					x2 = W4_Windows_X + PPOS_Color_Win_Lum_X2;
					y2 = W4_Windows_Y + PPOS_Color_Win_Lum_Y2;
					Check_Zone(x1, y1, x2, y2);
                    if ((i_exit == 0) && (mx >= x1) && (mx <= x2) && (my >= y1) && (my <= y2))
					{
						if (mouseoff)
						{
							Show_Adjust_Lightning();
						}
						W4_Windows_jump = 1;
					}
					x1 = W4_Windows_X + PPOS_Color_Win_Cont_X1;
					y1 = W4_Windows_Y + PPOS_Color_Win_Cont_Y1;
					x2 = W4_Windows_X + PPOS_Color_Win_Cont_X2;
					y2 = W4_Windows_Y + PPOS_Color_Win_Cont_Y2;
					Check_Zone(x1, y1, x2, y2);
                    if ((i_exit == 0) && (mx >= x1) && (mx <= x2) && (my >= y1) && (my <= y2))
					{
						if (mouseoff)
						{
							Show_Adjust_Contrast();
						}
						W4_Windows_jump = 1;
					}
					x1 = W4_Windows_X + PPOS_Color_Win_RGB_X1;
					y1 = W4_Windows_Y + PPOS_Color_Win_RGB_Y1;
					x2 = W4_Windows_X + PPOS_Color_Win_RGB_X2;
					y2 = W4_Windows_Y + PPOS_Color_Win_RGB_Y2;
					Check_Zone(x1, y1, x2, y2);
					if (i_exit == 0 && (mx >= x1) && (mx <= x2) && (my >= y1) && (my <= y2))
					{
						if (mouseoff)
						{
							Show_Adjust_RGB();
						}
						W4_Windows_jump = 1;
					}
                }
            }
        }

        /////////////////////////////////////////////////////////////////
        ////////////////////// Color ////////////////////////////////////
        /////////////////////////////////////////////////////////////////
        private void Show_Palette_Zone()
        {
            // This is the slider panel, with state in W5_Set and fclick value 5.
            if ((Zoom_Windows_Nothing == 0) && (W5_Set == 1) && (!fullscreen_mode))
            {
                x1 = PPOS_Color_Min_X;
                y1 = PPOS_Color_Min_Y - squared_y;
                x2 = PPOS_Color_Min_X + 32;
                y2 = PPOS_Color_Min_Y + 14 - squared_y;
                Check_Zone(x1, y1, x2, y2);
                if ((i_exit == 0) && (mx >= x1) && (mx <= x2) && (my >= y1) && (my <= y2))
                {
                    if (mouseoff)
                    {
                        W5_Set = 2;
                    }
                    W5_Windows_jump = 1;
                }
            }
            if ((Zoom_Windows_Nothing == 0) && (W5_Set == 2) && (Zoom_Windows_Nothing == 0))
            {
                x1 = W5_Windows_X + 55;
                y1 = W5_Windows_Y + 1;
                x2 = W5_Windows_X + 70;
                y2 = W5_Windows_Y + 10;
                Check_Zone(x1, y1, x2, y2);
                if ((i_exit == 0) && (mx >= x1) && (mx <= x2) && (my >= y1) && (my <= y2))
                {
                    if (mouseoff)
                    {
                        W5_Set = 1;
                    }
                    W5_Windows_jump = 1;
                }
                if (mouseoff)
					{
					    fclick = 0;
					}
                Check_Zone_Windows(W5_Windows_X, W5_Windows_Y, W5_Windows_X + PPOS_Color_Win_Size_X, W5_Windows_Y + PPOS_Color_Win_Size_Y);
				// Three tabs set Palette_Win to 0, 1 or 2 while pressed. They are checked before
				// the drag code and are not blocked by a drag.
				x1 = W5_Windows_X + 6;
				y1 = W5_Windows_Y + 28;
				x2 = W5_Windows_X + 19;
				y2 = W5_Windows_Y + 41;
				Check_Zone(x1, y1, x2, y2);
                if ((i_exit == 0) && (mx >= x1) && (mx <= x2) && (my >= y1) && (my <= y2))
				{
				    Palette_Win = 0;
				    W5_Windows_jump = 1;
				}
				x1 = W5_Windows_X + 21;
				y1 = W5_Windows_Y + 28;
				x2 = W5_Windows_X + 35;
				y2 = W5_Windows_Y + 41;
				Check_Zone(x1, y1, x2, y2);
                if ((i_exit == 0) && (mx >= x1) && (mx <= x2) && (my >= y1) && (my <= y2))
				{
				    Palette_Win = 1;
				    W5_Windows_jump = 1;
				}
				x1 = W5_Windows_X + 37;
				y1 = W5_Windows_Y + 28;
				x2 = W5_Windows_X + 51;
				y2 = W5_Windows_Y + 41;
				Check_Zone(x1, y1, x2, y2);
                if ((i_exit == 0) && (mx >= x1) && (mx <= x2) && (my >= y1) && (my <= y2))
				{
				    Palette_Win = 2;
				    W5_Windows_jump = 1;
				}
                // The title bar spans x+4 to x+68, which covers the close box at x+55 to x+70 as
                // well.
                x1 = W5_Windows_X + 4;
                y1 = W5_Windows_Y;
                x2 = W5_Windows_X + 68;
                y2 = W5_Windows_Y + 15;
                Check_Zone(x1, y1, x2, y2);
                if (i_exit == 0)
                {
                    if (fclick == 5)
                    {
                        W5_Windows_X = mx - W5_Windows_Move_X;
                        W5_Windows_Y = my - W5_Windows_Move_Y;
                        W5_Windows_jump = 1;
                    }
					if ((mx >= x1) && (mx <= x2) && (my >= y1) && (my <= y2))
					{
						if (fclick == 0)
						{
							W5_Windows_Move_X = mx - x1;
							W5_Windows_Move_Y = my - y1;
						}
						fclick = 5;
						W5_Windows_jump = 1;
					}
                }

                // The sliders are read and written only when no drag is active.
                if (fclick == 0)
                {
                    RC1 = Pickup_color;
                    // Pickup_color is unpacked as 5-6-5. For example, 0xF81F gives a red of 31
                    // from the top five bits, then % 2048 keeps the low 11 bits 0x1F, giving a
                    // green of 0 and a blue of 31.
                    RV1 = RC1 >> 11;
                    RC1 %= 2048;
                    RV2 = RC1 >> 5;
                    RV3 = RC1 % 32;
                    // Green is halved from 0 to 63 down to 0 to 31, so all three sliders work on
                    // the same range.
                    RV2 /= 2;
                    // Each slider row is 14 pixels below the one before it. Value_RGB_Windows
                    // takes the current value and leaves the result in Rvalue.
                    Value_RGB_Windows(W5_Windows_X, W5_Windows_Y, RV1);
                    RV1 = Rvalue;
                    Value_RGB_Windows(W5_Windows_X, W5_Windows_Y + 14, RV2);
                    RV2 = Rvalue;
                    Value_RGB_Windows(W5_Windows_X, W5_Windows_Y + 28, RV3);
                    RV3 = Rvalue;
                    // The colour is packed back with green doubled, so its lowest bit is always 0.
                    // For example, a green slider value of 31 is stored as 62.
                    Pickup_color = RV3 + RV2 * 2 * 32 + RV1 * 2048;
                }
            }
        }
    }
}
