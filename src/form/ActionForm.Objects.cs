/*
 * Builds the battle screen's per-frame draw list and keeps the fighter, flight and effect lists
 * that feed it. MakeZObjects first decides which fighters are on screen and refreshes their paint
 * data, then queues stage chips, the sky icon, fighters, flights, effects and pop_ entries through
 * apdat_.InsertGameObject, with the depth argument fixing the draw order. Effects are queued by
 * the AddEffect methods as object[] records whose first element is an int[] {kind, x, y, depth,
 * frame, ...} and are read back by that same layout. ChangeState, SetWarActionGroup and Finish
 * reset or release this shared state.
 */
using main;
using data;
using battle;
using bririlin.unity.ui;
using bririlin.unity.math;
using bririlin.unity.util;
using bririlin.unity.graph;
using bririlin.unity.m3d4.util3d;
using KairoMath = bririlin.unity.math.BririlinMath;

namespace form
{
	using Graphics = bririlin.unity.ui.Graphics;

	public partial class ActionForm : MyFormBase
	{
		/////////////////////////////////////////////////////////////////////////////
		// methods
		/////////////////////////////////////////////////////////////////////////////
		private void MakeZObjects(int camX,int camY,int viewX,int viewY,int viewWidth,int viewHeight,Graphics g)
		{
			// World x is added to scrX0 and heights are subtracted from scrY0; for example viewX=0
			// and camX=100 give scrX0=-100, so a fighter at x_=150 is placed at screen x 50.
			int scrX0 = viewX - camX;
			int scrY0 = viewY + viewHeight - BASELINE + camY;

			// Culling pass: each fighter is tested with a 60x65 box that starts 30 pixels left of
			// and 60 above its foot point, and only visible fighters get UpdatePaintInfo.
			for (int i=0; i<allFighters_.elementCount; i++) {
				Fighter current = (Fighter)allFighters_.elementData[i];
				int scrX = scrX0 + (int)current.x_;
				int scrY = scrY0 - (int)current.h_ - current.GetAltitudeHeight();
				current.draw_ = KairoMath.CheckHitRect(viewX,viewY,viewWidth,viewHeight,scrX-30,scrY-60,60,65);
				if (!current.draw_) {
					// A culled fighter keeps its world x and a negative depth in paintX_/paintY_
					// instead of the screen values that UpdatePaintInfo would write.
					int z= -current.GetAltitudeHeight()-(int)current.z_;
					current.paintX_ = (int)current.x_;
					current.paintY_ = z;
					continue;
				}
				current.UpdatePaintInfo(scrX0,scrY0);
			}

			// pop_ entries are culled the same way but get no fallback position when hidden.
			for (int i=0; i<pop_.elementCount; i++) {
				Fighter current = (Fighter)pop_.elementData[i];
				int scrX = scrX0 + (int)current.x_;
				int scrY = scrY0 - (int)current.h_ - current.GetAltitudeHeight();
				current.draw_ = KairoMath.CheckHitRect(viewX,viewY,viewWidth,viewHeight,scrX-30,scrY-60,60,65);
				if (!current.draw_) continue;
				current.UpdatePaintInfo(scrX0,scrY0);
			}

			// bspList_ buckets stage chips by 60-pixel columns of x; for example camX=130 and
			// viewWidth=240 visit columns 2 to 6, clamped to the array.
			int bsp0 = AppData.Clamp(camX/60,0,bspList_.Length-1);
			int bsp1 = AppData.Clamp((camX+viewWidth)/60,0,bspList_.Length-1);

			int shadowBaseY = 0;
			int shadowBaseX = 0;

			for (int a=bsp0; a<=bsp1; a++) {
				foreach (int[] chip in bspList_[a]) {
					// A chip listed in several columns is queued once per frame: chip[4] is
					// stamped with drawCheckCount_, which is incremented later in this method.
					if (chip[4]==drawCheckCount_) continue;
					chip[4] = drawCheckCount_;
					StageObjectData data = apdat_.stageObjectData_[chip[0]];

					// Parallax: scroll_ divides the camera offset, so scroll_=1 keeps the chip
					// fixed to the world and scroll_=2 with camX=200 gives chip[1]+100; scroll_
					// must not be zero.
					int scrX = chip[1] + camX - camX/data.scroll_;
					int scrY = -chip[3] - chip[2] - camY + camY/data.scroll_ + data.coord_[0];

					// Horizontal cull uses the chip's bounding rect, brect_[0] as its offset and
					// brect_[2] as its width.
					if (scrX+data.brect_[0]+data.brect_[2]<camX) continue;
					if (camX+viewWidth<scrX+data.brect_[0]) continue;

					// Each extra parallax layer goes 3000 deeper; type 0 adds -1500, for example
					// scroll_=2 gives -4500, while other types are ordered by their vertical
					// position times 100.
					int scrZ = (data.scroll_-1)*-3000;
					if (data.type_==0) {
						scrZ+=(-1500);
					} else {
						scrZ+=(-chip[2]+data.coord_[0])*100;
					}

					if (data.type_==1) {
						// The last type-1 chip processed sets shadowBaseY, which becomes the depth
						// base of the sky icon below.
						shadowBaseY = scrZ;
						shadowBaseX = scrY0+scrY;
						int[] a2 = apdat_.resStgObj_.seb[0].GetSprite(data.image_[0],1);
						shadowBaseX+=a2[7];
					}

					// Image choice by time of day: image_[0] is the base, image_[1] an overlay (-1
					// for none) and image_[2] a night variant; in transitions the overlay is
					// queued at scrZ+1 with 1000+sunsetRatio_ as the last argument.
					if (morningRatio_==255) {
						apdat_.InsertGameObject(0,17,-1,scrZ,0,data.image_[0],scrX0+scrX,scrY0+scrY);
					} else if (nightRatio_==0 && data.image_[1]==-1) {
						apdat_.InsertGameObject(0,17,-1,scrZ,0,data.image_[0],scrX0+scrX,scrY0+scrY);
					} else if (nightRatio_==255) {
						if (data.image_[2]!=-1) {
							apdat_.InsertGameObject(0,17,-1,scrZ,0,data.image_[2],scrX0+scrX,scrY0+scrY);
						} else {
							apdat_.InsertGameObject(0,17,-1,scrZ,0,data.image_[0],scrX0+scrX,scrY0+scrY,0,-1,128);
						}
					} else if (isMorning_) {
						apdat_.InsertGameObject(0,17,-1,scrZ,0,data.image_[0],scrX0+scrX,scrY0+scrY,0,-1);
						apdat_.InsertGameObject(0,17,-1,scrZ+1,0,data.image_[1],scrX0+scrX,scrY0+scrY,0,-1,1000+sunsetRatio_);
					} else {
						if (data.image_[2]!=-1) {
							apdat_.InsertGameObject(0,17,-1,scrZ,0,data.image_[2],scrX0+scrX,scrY0+scrY,0,-1);
						} else {
							apdat_.InsertGameObject(0,17,-1,scrZ,0,data.image_[0],scrX0+scrX,scrY0+scrY,0,-1);
						}
						apdat_.InsertGameObject(0,17,-1,scrZ+1,0,(data.image_[1]==-1) ? data.image_[0] : data.image_[1],scrX0+scrX,scrY0+scrY,0,-1,1000+sunsetRatio_);
					}
				}
			}

			{
				// Minutes since TIMEZONE_NIGHT are wrapped into 0..1439, shifted by 120 and scaled
				// to 0..360; for example showDate_=TIMEZONE_NIGHT+240 gives date 360 and d=90.
				int date = showDate_ - TIMEZONE_NIGHT;
				if (date<0) date+=1440;
				date = (date+120)%1440;

				float d = date*360f/1440f;
				int c = 10;
				// Divisor c=10 makes the icon move at a tenth of the camera speed, on an ellipse
				// 120 wide and 90 tall, raised 100 pixels.
				int iconBaseX = viewX - camX/c;
				int iconBaseY = viewY + viewHeight - BASELINE + camY/c;

				float iconX = (float)iconBaseX + (stage_.distance_/2-250)/c + FastMath.Cos(d)*120f;
				float iconY = iconBaseY - FastMath.Sin(d)*90f-100f;
				apdat_.InsertGameObject(0,13,-1,shadowBaseY+2+5000,3,0,(int)iconX,(int)iconY);

				drawCheckCount_++;

				// Outside morning, nightAlpha eases from 255 toward 128 as nightRatio_ rises;
				// save_.ints[2]==0 forces it back to 255.
				int nightAlpha = 255;
				if (!isMorning_) {
					nightAlpha = Graph.Easing(255,128,255,nightRatio_,0);
				}
				if (apdat_.save_.ints[2]==0) nightAlpha = 255;

				// zOff is added to every depth below, so fighters, flights and effects sort in a
				// band above the stage chips.
				int zOff= 5000;
				for (int i=0; i<allFighters_.elementCount; i++) {
					Fighter current = (Fighter)allFighters_.elementData[i];
					if (!current.draw_) continue;

					int scrX = scrX0+(int)current.x_;
					int scrY = scrY0-(int)current.h_-(int)current.z_-current.GetAltitudeHeight();

					for (int d0=0; d0<current.paintNum_; d0++) {
						int[] paint = current.paintInfo_[d0];
						// An entry with no id gets the fighter's list index; this is written into
						// paintInfo_ itself, and pop_ entries use 1000+i so the two ranges stay
						// apart.
						if (paint[1]==-1) {
							paint[1] = i;
						}
						apdat_.InsertGameObject(
							0,paint[0],paint[1],
							paint[2]+zOff,paint[3],
							paint[4],
							paint[5],paint[6],0,paint[8],
							nightAlpha
						);
					}

					// The fukidashiNo_ sprite is queued only after fukidashiDelay_ runs out, one
					// depth step above the first paint entry and 25 pixels above the paint
					// position.
					if (current.fukidashiNo_!=-1) {
						if (current.fukidashiDelay_<=0) {
							int x0 = current.paintX_ + scrX0;
							int y0 = current.paintY_ + scrY0 -25;
							apdat_.InsertGameObject(0,0,-1,current.paintInfo_[0][2]+1+zOff,14,current.fukidashiNo_,x0,y0,0,current.fukidashiTime_);
						}
					}
				}

				for (int i=0; i<flights_.elementCount; i++) {
					Flight current = (Flight)flights_.elementData[i];

					int scrX = (int)current.x_ + scrX0;
					int scrY = (int)(-current.z_-current.h_)	+ scrY0;

					FlightData fdata = apdat_.flightData_[current.modelId_];

					// Types 1 and 5 loop through the sheet's frames and type 4 picks frame 1 or 0
					// by mode_. For type 0 with mode_ 1 and frame_=10, toDir_ 1 gives 4+2=6 and
					// the other direction gives 11-(13%8)=6.
					int frame = 0;
					if (fdata.type_==1 || fdata.type_==5) {
						frame = current.frame_%apdat_.resFlight_.seb[fdata.sebL_].GetMaxFrame();
					}

					if (fdata.type_==4) {
						if (current.mode_==0) {
							frame = 1;
						} else {
							frame = 0;
						}
					}

					if (fdata.type_==0) {
						if (current.mode_==1) {
							if (current.toDir_==1) {
								frame = 4+current.frame_%8;
							} else {
								frame = 11-(current.frame_+3)%8;
							}
						} else if (current.mode_==2) {
							frame = 3;
						} else if (current.vh_>=2) {
							frame = 1;
						} else if (current.vh_<=-2) {
							frame = 2;
						}
					}

					// toDir_==1 selects the right-facing sheet sebR_; any other value uses sebL_.
					int seb = (current.toDir_!=1) ? fdata.sebL_ : fdata.sebR_;
					short[] rect = apdat_.resFlight_.seb[seb].GetBoundingRect(frame);
					if (!KairoMath.CheckHitRect(viewX,viewY,viewWidth,viewHeight,(scrX+rect[0]),(scrY+rect[1]),rect[2],rect[3])) {
						continue;
					}

					apdat_.InsertGameObject(0,15,-1,((int)(-current.z_+1f)*100)+60+zOff,seb,frame,scrX,scrY,0,fdata.image_,nightAlpha);

					// The shadow is a colored type 18 object with x and width packed by
					// BitUtil.Join; type 0 is 15 wide and shifted left when facing right, other
					// types are 4 wide and shifted 2 left. It fades as h_ rises over 0..100.
					int shadowX = scrX;
					int fx = 0;
					if (fdata.type_==0) {
						fx = 15;
						if (current.toDir_==1) {
							shadowX-=fx;
						}
					} else {
						shadowX-=2;
						fx = 4;
					}

					int altH = 0;

					int shadowY = (int)-current.z_ - altH + scrY0;
					apdat_.InsertGameObject(0,18,-1,((int)(-current.z_+1f-60f)*100)+zOff,Graphics.GetColorOfRGB(72,52,52),0,
						BitUtil.Join((short)shadowX,(short)fx),BitUtil.Join((short)(shadowY-1),1),
						0,-1,1000+Graph.Easing(255,0,100,(int)(current.h_-altH),0)
					);

					// Outside war mode, a moved flight leaves ghost copies every 2 units along
					// half the segment toward its previous position (qx_, qz_, qh_). For example
					// x_=100 and qx_=108 give dist=4 and ghosts at 102 and 104, fading from
					// nightAlpha/2 and sorted further back.
					if (CheckWarMode()) continue;
					if (current.x_ != current.qx_ || current.z_ != current.qz_ || current.h_ != current.qh_) {
						float dx = (current.qx_ - current.x_)/2;
						float dy = (current.qh_ - current.h_)/2;
						float dz = (current.qz_ - current.z_)/2;
						float dist = FastMath.Sqrt(dx*dx+dy*dy+dz*dz);
						
						dx/=dist;
						dy/=dist;
						dz/=dist;

						float vx = current.x_;
						float vz = current.z_;
						float vh = current.h_;

						int a = 2;
						for (int i2=0; i2<dist; i2+=a) {
							vx+=dx*a;
							vh+=dy*a;
							vz+=dz*a;
							int alpha = Graph.Easing(nightAlpha/2,10,(int)dist,i2,0);
							apdat_.InsertGameObject(0,15,-1,
								((int)((-vz+1f)*100f))+60-i2+zOff,seb,frame,
								(int)vx+scrX0,(int)(-vz-vh)	+ scrY0,
								0,fdata.image_,alpha
							);
						}
					}
				}

				// Effects are read from last to first. Kinds not tested here queue nothing, and
				// for fighter-bound kinds slot [3] holds a sprite or name and slot [5] a fighter
				// id.
				for (int i=effects_.elementCount-1; i>=0; i--) {
					object[] a0 = (object[])effects_.elementData[i];
					int[] a1 = (int[])a0[0];

					int scrX = a1[1]+scrX0;
					int scrY = a1[2]+scrY0;
					if (a1[0]==EFFID_DAMAGEPOINT) {
						// A negative frame counter means the number is still waiting. It rises by
						// 30 to 55 pixels over 10 frames and fades out over 5 frames after frame
						// 15; critical hits use color index 33 instead of 37.
						if (a1[4]>=0) {
							if (!KairoMath.CheckHitRect(viewX,viewY,viewWidth,viewHeight,scrX-30,scrY-20,60,40)) continue;

							int a = 255;
							if (a1[4]>=15) {
								a = Graph.Easing(255,0,5,a1[4]-15,0);
							}
							int cIndex = 37;
							if (a1[6]==1) {
								cIndex = 33;
							}
							scrY-= Graph.Easing(30,55,10,a1[4],80);
							if (apdat_.save_.ints[2]==0) a = 255;
							apdat_.InsertGameObject(0,14,-1,a1[3]+zOff,cIndex,a1[5],scrX,scrY,0,-1,a);
						}
					} else if (a1[0]==EFFID_MOTION) {
						int[] a2 = (int[])a0[1];
						// a1[6] is the number of ticks per image, so with speed 3 and counter 7
						// the frame shown is frames[2].
						short[] a3 = apdat_.resBody_.seb[a1[5]].GetBoundingRect(a2[a1[4]/a1[6]]);
						if (!KairoMath.CheckHitRect(viewX,viewY,viewWidth,viewHeight,scrX+a3[0],scrY+a3[1],a3[2],a3[3])) continue;
						apdat_.InsertGameObject(0,12,-1,a1[3]+zOff,a1[5],a2[a1[4]/a1[6]],scrX,scrY,0);
					} else if (a1[0]==EFFID_DAMAGE) {
						short[] a2 = apdat_.resBattle_.seb[a1[5]].GetBoundingRect(a1[4]);
						if (!KairoMath.CheckHitRect(viewX,viewY,viewWidth,viewHeight,scrX+a2[0],scrY+a2[1],a2[2],a2[3])) continue;
						apdat_.InsertGameObject(0,13,-1,a1[3]+zOff,a1[5],a1[4],scrX,scrY,0);
					} else if (a1[0]==EFFID_EXPLOSION) {
						short[] a2 = apdat_.resBattle_.seb[a1[5]].GetBoundingRect(a1[4]);
						if (!KairoMath.CheckHitRect(viewX,viewY,viewWidth,viewHeight,scrX+a2[0],scrY+a2[1],a2[2],a2[3])) continue;
						apdat_.InsertGameObject(0,13,-1,a1[3]+zOff,a1[5],a1[4],scrX,scrY,0);
					} else if (a1[0]==EFFID_DUST) {
						short[] a2 = apdat_.resBattle_.seb[a1[5]].GetBoundingRect(a1[4]);
						if (!KairoMath.CheckHitRect(viewX,viewY,viewWidth,viewHeight,scrX+a2[0],scrY+a2[1],a2[2],a2[3])) continue;
						apdat_.InsertGameObject(0,13,-1,a1[3]+zOff,a1[5],a1[4],scrX,scrY,0,-1,nightAlpha);
					} else if (a1[0]==EFFID_TORCH) {
						// The height was stored times 100, so it is divided back here. The flame
						// cycles through frames 1 to 4, and a second sprite at the flame's anchor
						// (a3[6], a3[7]) toggles every 5 ticks of save_.ints[24].
						scrY-=a1[6]/100;
						if (!KairoMath.CheckHitRect(viewX,viewY,viewWidth,viewHeight,scrX-100,scrY-100,200,200)) continue;
						int a2 = 1+a1[4]%4;
						apdat_.InsertGameObject(0,13,-1,a1[3]+zOff,a1[5],a2,scrX,scrY,0,-1,nightAlpha);
						int[] a3 = apdat_.resBattle_.seb[a1[5]].GetSprite(a2,0);
						a2 = (apdat_.save_.ints[24]/5)%2;
						apdat_.InsertGameObject(0,13,-1,a1[3]+1+zOff,9,a2,scrX+a3[6],scrY+a3[7],0,-1);
						apdat_.InsertGameObject(0,19,-1,a1[3]+5000+zOff,-1,apdat_.save_.ints[24],scrX+a3[6],scrY+a3[7],0,0);
					} else if (a1[0]==EFFID_HEALPOINT) {
						if (!KairoMath.CheckHitRect(viewX,viewY,viewWidth,viewHeight,scrX-30,scrY-20,60,40)) continue;
						int a = 255;
						if (a1[4]>=15) {
							a = Graph.Easing(255,0,5,a1[4]-15,0);
						}
						int cIndex = 45;
						scrY-= Graph.Easing(30,40,10,a1[4],80);
						if (apdat_.save_.ints[2]==0) a = 255;
						apdat_.InsertGameObject(0,14,-1,a1[3]+zOff,cIndex,a1[5],scrX,scrY,0,-1,a);
					} else if (a1[0]==EFFID_HEAL) {
						// Fighter-bound effects look up their fighter by id every frame and queue
						// nothing once GetFighter returns null; power-up effects leave out ride
						// altitude from the height.
						Fighter fighter = GetFighter(a1[5]);
						if (fighter!=null) {
							int tx = (int)fighter.x_;
							int tz = (int)fighter.z_;
							int th = (int)fighter.h_+fighter.GetAltitudeHeight()+fighter.GetRideAltitude();
							apdat_.InsertGameObject(0,13,-1,(-tz+1)*100+40+zOff,24,a1[4],tx+scrX0,-tz-th+scrY0);
						}
					} else if (a1[0]==EFFID_GUARD) {
						Fighter fighter = GetFighter(a1[5]);
						if (fighter!=null) {
							int tx = (int)fighter.x_;
							int tz = (int)fighter.z_;
							int th = (int)fighter.h_+fighter.GetAltitudeHeight()+fighter.GetRideAltitude();
							apdat_.InsertGameObject(0,13,-1,(-tz+2)*100+50+zOff,30,a1[4],tx+scrX0,-tz-th+scrY0);
						}
					} else if (a1[0]==EFFID_POWERUP) {
						if (a1[4]>=0) {
							Fighter fighter = GetFighter(a1[5]);
							if (fighter!=null) {
								int tx = (int)fighter.x_;
								int tz = (int)fighter.z_;
								int th = (int)fighter.h_+fighter.GetAltitudeHeight();
								apdat_.InsertGameObject(0,13,-1,(-tz+1)*100+50+zOff,a1[3],a1[4],tx+scrX0,-tz-th+scrY0);
							}
						}
					} else if (a1[0]==EFFID_SKILLICON) {
						if (a1[4]>=0) {
							Fighter fighter = GetFighter(a1[5]);
							if (fighter!=null) {
								int tx = (int)fighter.x_;
								int tz = (int)fighter.z_;
								int th = (int)fighter.h_+fighter.GetAltitudeHeight()+fighter.GetRideAltitude();
								// The skill icon rises 20 pixels over 6 frames, and its depth
								// drops by one per frame.
								apdat_.InsertGameObject(0,4,-1,(-tz+1)*100+90-a1[4]+zOff,20,a1[3],tx+scrX0-7,-tz-th+scrY0-30-Graph.Easing(0,20,6,a1[4],80));
							}
						}
					} else if (a1[0]==EFFID_SKILLNAME) {
						if (a1[4]>=0) {
							Fighter fighter = GetFighter(a1[5]);
							if (fighter!=null) {
								int tx = (int)fighter.x_;
								int tz = (int)fighter.z_;
								int th = (int)fighter.h_+fighter.GetAltitudeHeight()+fighter.GetRideAltitude();
								int alpha = 255;
								// The skill name fades over 3 frames after frame 7 unless
								// save_.ints[2] is 0.
								if (a1[4]>7) {
									alpha = 1000+Graph.Easing(255,0,3,a1[4]-7,0);
								}
								if (apdat_.save_.ints[2]==0) alpha = 255;
								apdat_.InsertGameObject(0,13,-1,(-tz+3)*100+50-a1[4]+zOff,32,a1[3],tx+scrX0,-tz-th+scrY0-30-a1[4]/2,0,-1,alpha);
							}
						}
					}
				}

				// pop_ entries are queued last, with ids 1000+i.
				for (int i=0; i<pop_.elementCount; i++) {
					Fighter current = (Fighter)pop_.elementData[i];
					if (!current.draw_) continue;
					for (int i2=0; i2<current.paintNum_; i2++) {
						int[] a1 = current.paintInfo_[i2];
						if (a1[1]==-1) {
							a1[1] = 1000+i;
						}
						apdat_.InsertGameObject(0,a1[0],a1[1],a1[2]+zOff,a1[3],a1[4],a1[5],a1[6],0,a1[8],nightAlpha);
					}
				}
			}
		}
		////////////////////////////////////////////////////////////////////////////
		public override bool Resume()
		{
			base.Resume();
			return true;
		}
		////////////////////////////////////////////////////////////////////////////
		public override bool Finish()
		{
			// Each system-managed fighter is disposed and its slot cleared. The loop assumes no
			// slot is null.
			base.Finish();

			if (system_managed_fighters_!=null) {
				for (int i=0; i<system_managed_fighters_.Length; i++) {
					Fighter current = system_managed_fighters_[i];
					current.Dispose();
					system_managed_fighters_[i] = null;
				}
				system_managed_fighters_ = null;
			}

			// Lists are emptied and arrays released, so the form must be set up again before
			// MakeZObjects runs.
			if (allFighters_!=null) allFighters_.RemoveAllElements();
			if (fighters_!=null) {
				for (int i=0; i<fighters_.Length; i++) {
					fighters_[i] = null;
				}
			}
			fighters_ = null;
			if (flights_!=null) flights_.RemoveAllElements();
			if (enemies_!=null) enemies_.RemoveAllElements();
			if (players_!=null) players_.RemoveAllElements();
			if (script_!=null) script_.RemoveAllElements();
			if (effects_!=null) effects_.RemoveAllElements();
			if (pop_!=null) pop_.RemoveAllElements();
			if (villagers_!=null) {
				for (int i=0; i<villagers_.Length; i++) {
					villagers_[i] = null;
				}
			}
			villagers_ = null;
			stageChips_ = null;
			bspList_ = null;

			warGrid_ = null;

			shotAsigarus_ = null;
			shotAsigaruCamera_ = null;

			tacticsList_ = null;
			tacticsTable_ = null;
			tacticsCurrent_ = null;
			tacticsFrame_ = null;
			tacticsIconPosition_ = null;
			tacticsPowerUpEffect_ = null;

			corpsInfoSkills_ = null;
			corpsInfoFighters_ = null;

			stage_ = null;

			// Orientation is reset only when frmGame_ is no longer held by the form manager (index
			// -1).
			if (formMan_.GetFormIndex(apdat_.frmGame_)==-1) {
				app_.ResetOrientation();
			}

			return true;
		}

		////////////////////////////////////////////////////////////////////////////
		public void ChangeState(int state)
		{
			// The label is looked up for the incoming state before state_ is updated.
			SetStateSoftLabel(state);

			frame_ = 0;
			warMode_ = 0;
			mode_ = 0;
			// State 1 setup: after the first war turn the pet is erased and the formation reset.
			// Every fighter gets the two low flag bits set and loses any pending script.
			if (state==1) {
				if (warTurn_>0) {
					ErasePet();
					ResetFormation();
				}
				for (int i=0; i<allFighters_.elementCount; i++) {
					Fighter current = (Fighter)allFighters_.elementData[i];
					current.flag_|=3;

					if (current.script_.elementCount>0) current.script_.RemoveAllElements();
				}

				// Each row of soldierPowerShow_ must be at least as long as the matching
				// soldierPower_ row.
				for (int i=0; i<soldierPower_.Length; i++) {
					java.lang.JSystem.Arraycopy(soldierPower_[i],0,soldierPowerShow_[i],0,soldierPower_[i].Length);
				}

				currentFighter_ = -1;
				currentFighterFrame_ = 0;
				// The camera is centred on the stage: half the stage distance minus half the view
				// width.
				camX_ = stage_.distance_/2-VIEW_W/2;
			}
			dialog_ = null;
			state_ = state;
		}
		////////////////////////////////////////////////////////////////////////////
		public void SetStateSoftLabel()
		{
			SetStateSoftLabel(state_);
		}
		public void SetStateSoftLabel(int state)
		{
			// Nothing changes while a fade is active (fadeType_ != -1), and a state whose
			// softLabels_ entry is null leaves the current label in place.
			if (fadeType_!=-1) return;
			int[] labelId = softLabels_[state];
			if (labelId!=null) {
				int button = labelId[0];
				int message = labelId[1];
				SetSoftLabel(button,message);
			}
		}
		////////////////////////////////////////////////////////////////////////////
		public void AddFighter(Fighter human)
		{
			// Each fighter goes into allFighters_ and its type list, and types 0 and 2 also go
			// into players_; enemies_ is not filled here. Ids come from the increasing counter
			// fighterId_.
			allFighters_.AddElement(human);
			fighters_[human.type_].AddElement(human);
			if (human.type_==0 || human.type_==2) {
				players_.AddElement(human);
			}
			human.id_ = (fighterId_++);
		}
		////////////////////////////////////////////////////////////////////////////
		public void RemoveFighter(Fighter human)
		{
			allFighters_.RemoveElement(human);
			fighters_[human.type_].RemoveElement(human);
			// Types 0 and 2 leave players_; any other type is removed from enemies_.
			if (human.type_==0 || human.type_==2) {
				players_.RemoveElement(human);
			} else {
				enemies_.RemoveElement(human);
			}
		}
		////////////////////////////////////////////////////////////////////////////
		public Fighter GetHead()
		{
			return GetHead(false);
		}
		public Fighter GetHead(bool scriptEmptyOnly)
		{
			float min = float.MinValue;
			Fighter ret = null;

			// Returns the type-0 fighter with the largest x, or null if none qualifies; on ties
			// the first one found wins because the comparison is strict.
			for (int i=0; i<fighters_[0].elementCount; i++) {
				Fighter current = (Fighter)fighters_[0].elementData[i];
				if (scriptEmptyOnly && current.script_.elementCount>0) continue;
				if (min<current.x_) {
					min = current.x_;
					ret = current;
				}
			}
			return ret;
		}
		////////////////////////////////////////////////////////////////////////////
		public Fighter GetEnd()
		{
			return GetEnd(false);
		}
		public Fighter GetEnd(bool scriptEmptyOnly)
		{
			float max = float.MaxValue;
			Fighter ret = null;
			// Returns the type-0 fighter with the smallest x, or null.
			for (int i=0; i<fighters_[0].elementCount; i++) {
				Fighter current = (Fighter)fighters_[0].elementData[i];
				if (scriptEmptyOnly && current.script_.elementCount>0) continue;
				if (max>current.x_) {
					max = current.x_;
					ret = current;
				}
			}
			return ret;
		}
		////////////////////////////////////////////////////////////////////////////
		public Fighter GetHeadEnemy()
		{
			return GetHeadEnemy(false);
		}
		public Fighter GetHeadEnemy(bool scriptEmptyOnly)
		{
			float max = float.MaxValue;
			Fighter ret = null;
			// Returns the enemy with the smallest x, or null.
			for (int i=0; i<enemies_.elementCount; i++) {
				Fighter current = (Fighter)enemies_.elementData[i];
				if (scriptEmptyOnly && current.script_.elementCount>0) continue;
				if (max>current.x_) {
					max = current.x_;
					ret = current;
				}
			}
			return ret;
		}
		////////////////////////////////////////////////////////////////////////////
		public Fighter GetEndEnemy()
		{
			return GetEndEnemy(false);
		}
		public Fighter GetEndEnemy(bool scriptEmptyOnly)
		{
			float min = float.MinValue;
			Fighter ret = null;
			// Returns the enemy with the largest x, or null.
			for (int i=0; i<enemies_.elementCount; i++) {
				Fighter current = (Fighter)enemies_.elementData[i];
				if (scriptEmptyOnly && current.script_.elementCount>0) continue;
				if (min<current.x_) {
					min = current.x_;
					ret = current;
				}
			}
			return ret;
		}
		////////////////////////////////////////////////////////////////////////////
		public Fighter GetFighter(int id)
		{
			// Linear search by id; returns null once the fighter has been removed.
			for (int i=0; i<allFighters_.elementCount; i++) {
				Fighter current = (Fighter)allFighters_.elementData[i];
				if (current.id_==id) return current;
			}
			return null;
		}

		//********************************************************************
		internal bool CheckPlayerCommand()
		{
			// Player input is allowed only when no fighter has a pending script and no flight
			// still has a target.
			for (int i=0; i<allFighters_.elementCount; i++) {
				Fighter current = (Fighter)allFighters_.elementData[i];
				if (current.script_.elementCount>0) return false;
			}
			if (CheckFlight()) return false;
			return true;
		}
		////////////////////////////////////////////////////////////////////////////
		public void AddEffectDamagePoint(int x,int y,int depth,int damage,bool critical)
		{
			// Damage records hold the value in slot [5] and a critical flag (0 or 1) in slot [6].
			// The overload's frame sets the starting counter, and a negative value delays drawing.
			effects_.AddElement(new object[]{new int[]{EFFID_DAMAGEPOINT,x,y,depth,0,damage,(critical==false) ? 0 : 1}});
		}
		public void AddEffectDamagePoint(int x,int y,int depth,int damage,bool critical,int frame)
		{
			effects_.AddElement(new object[]{new int[]{EFFID_DAMAGEPOINT,x,y,depth,frame,damage,(critical==false) ? 0 : 1}});
		}
		public void AddEffectMotion(int x,int y,int depth,int seb,int[] frames,int speed)
		{
			// Motion records carry the frame list as the record's second element, with the speed
			// in slot [6].
			effects_.AddElement(
				new object[]{
					new int[]{EFFID_MOTION,x,y,depth,0,seb,speed},
					frames
				}
			);
		}
		public void AddEffectDamage(int x,int y,int depth,int seb)
		{
			effects_.AddElement(new object[]{new int[]{EFFID_DAMAGE,x,y,depth,0,seb}});
		}
		public void AddEffectExplosion(int x,int y,int depth,int seb)
		{
			effects_.AddElement(new object[]{new int[]{EFFID_EXPLOSION,x,y,depth,0,seb}});
		}
		public void AddEffectDust(int x,int y,int depth,int seb)
		{
			effects_.AddElement(new object[]{new int[]{EFFID_DUST,x,y,depth,0,seb}});
		}
		public void AddEffectTorch(int x,int y,int depth,int seb,int h)
		{
			// Height is stored times 100 in slot [6] and divided back when drawn.
			effects_.AddElement(new object[]{new int[]{EFFID_TORCH,x,y,depth,0,seb,h*100,1000}});
		}
		public void AddEffectPower(int x,int y,int w,int frame)
		{
			effects_.AddElement(new object[]{new int[]{EFFID_POWER,x,y,w,frame}});
		}

		public void AddEffectHeal(int fighterId)
		{
			effects_.AddElement(new object[]{new int[]{EFFID_HEAL,0,0,0,0,fighterId}});
		}
		public void AddEffectHealPoint(int x,int y,int depth,int heal)
		{
			effects_.AddElement(new object[]{new int[]{EFFID_HEALPOINT,x,y,depth,0,heal}});
		}
		public void AddEffectTactics(int x,int y,int icon,int frame,int vx,int vy)
		{
			effects_.AddElement(new object[]{new int[]{EFFID_TACTICS,x,y,icon,frame,vx,vy}});
		}
		public void AddEffectGuard(int fighterId)
		{
			effects_.AddElement(new object[]{new int[]{EFFID_GUARD,0,0,0,0,fighterId}});
		}
		public void AddEffectPowerUp(int fighterId,int seb,int frame)
		{
			effects_.AddElement(new object[]{new int[]{EFFID_POWERUP,0,0,seb,frame,fighterId}});
		}
		public void AddEffectSkillIcon(int fighterId,int frame,int skillIcon)
		{
			effects_.AddElement(new object[]{new int[]{EFFID_SKILLICON,0,0,skillIcon,frame,fighterId}});
		}
		public void AddEffectSkillName(int fighterId,int frame,int name)
		{
			effects_.AddElement(new object[]{new int[]{EFFID_SKILLNAME,0,0,name,frame,fighterId}});
		}

		//********************************************************************
		public Flight ShotFlight(Fighter shooter,int model,float x,float y,float h,int toDir,Fighter target,int offense,bool critical)
		{
			FlightData fdata = apdat_.flightData_[model];
			float speed = fdata.speed_;
			// Flights move at half speed in any war state.
			if (CheckWarMode()) speed/=2;
			Flight flight = new Flight(shooter,model,x,y,h,toDir,target,offense,critical,speed);
			flights_.AddElement(flight);
			return flight;
		}

		//********************************************************************
		private void SetTime(int time)
		{
			time_ = time;
			// date_ advances by up to 720 minutes over timeMax_ and wraps at 1440; startDate_=1200
			// at half time gives 1560%1440=120. timeMax_ must not be zero.
			date_ = (startDate_+(time_*720/timeMax_))%1440;
		}
		private bool CheckMorning()
		{
			return CheckMorning(date_);
		}
		private bool CheckMorning(int date)
		{
			// Half-open range: TIMEZONE_NIGHT itself counts as not morning.
			return TIMEZONE_MORNING<=date && date<TIMEZONE_NIGHT;
		}

		////////////////////////////////////////////////////////////////////////////
		public bool CheckFlight()
		{
			for (int i=0; i<flights_.elementCount; i++) {
				Flight current = (Flight)flights_.elementData[i];
				// Only flights that still have a target count, so targetless projectiles do not
				// block play.
				if (current.target_!=null) return true;
			}
			return false;
		}

		//****************************************************************
		private bool CheckWarMode()
		{
			return (state_==STATE_WAR_READY || state_==STATE_WAR_TURN || state_==STATE_WAR || state_==STATE_WAR_RESULT);
		}

		////////////////////////////////////////////////////////////////////////////
		private void SetWarActionGroup(int order)
		{
			// Starts one war action group: the per-group counters and damage arrays are cleared,
			// and each fighter returns to its battle position with no target or script.
			currentFighter_ = order;
			currentFighterFrame_ =0;

			warMode_ = 1;
			warFrontLine_ = -1;
			warAttackTime_ = -1;
			warAttackCount_ = 0;
			AppData.ArrayInit(warDamage_,0);
			AppData.ArrayInit(warDamageFrame_,0);
			AppData.ArrayInit(soldierDamage_,0);
			AppData.ArrayInit(soldierDamageFrame_,0);

			for (int i=0; i<allFighters_.elementCount; i++) {
				Fighter current = (Fighter)allFighters_.elementData[i];
				current.actTarget_ = -1;
				current.actType_ = -1;
				current.counterAttack_ = false;
				current.x_ = current.battleX_;
				current.z_ = current.battleZ_;
				// Type 0 fighters face direction 1 and all others face direction 3.
				if (current.type_==0) {
					current.dir_ = 1;
				} else {
					current.dir_ = 3;
				}
				current.ClearScript();
			}
		}

		////////////////////////////////////////////////////////////////////////////
		internal int[] GetGrid(int x,int z)
		{
			// Coordinates are clamped into the grid, so x=-3 gives 0. The same getGrid_result
			// array is returned and overwritten on every call, and the width is taken from row 0.
			getGrid_result[0] = AppData.Clamp(x,0,warGrid_[0].Length-1);
			getGrid_result[1] = AppData.Clamp(z,0,warGrid_.Length-1);
			return getGrid_result;
		}
		internal int GetGridX(int x)
		{
			return AppData.Clamp(x,0,warGrid_[0].Length-1);
		}
	}
}
