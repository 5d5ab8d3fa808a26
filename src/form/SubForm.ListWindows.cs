/*
 * Draws the content of list and detail windows, choosing the layout from type_: a facility list,
 * an upkeep breakdown, a sort menu, an animal's details or a traveler's details. Each window
 * branch calls DrawWindow and then places everything relative to the box edges in the returned
 * array, indexed by the WNDRET_BOX_* constants. The two list branches draw up to seven rows of
 * ary1_, starting at scrollValue_. The detail branches draw one character, chosen from list1_ by
 * page_ or taken from human_. State such as select_, page_, value1_ and value2_ is read here but
 * set elsewhere.
 */
using surface;
using java.lang;
using System;
using bririlin.unity.ui;

namespace form {
	public partial class SubForm : MyFormBase {

		private void DrawListWindows(Graphics g) {
			// In the facility list, ary1_ holds game.Building objects, and page_ switches the
			// columns between product and spec (page 0) and annual visitors and last month's
			// profit (any other page).
			if(type_==TYPE_FACILITY_LIST) {
				string s=string.Empty;
				// When chipModel_ is set, the list is titled with that model's name; otherwise it
				// shows the all-facilities label.
				if(chipModel_!=null) {
					s=chipModel_.name_;
				} else {
					s=LT("全ての施設");
				}
				int frm=WNDFLAG_BOX|WNDFLAG_LEFT_ARW|WNDFLAG_RIGHT_ARW;
				int[] ret=DrawWindow(g,218,186,LT("<0>",s),8,24,21,frm,page_,2);
				int x=ret[WNDRET_BOX_LEFT]+10;
				int y=GetBoxHeaderY(ret[WNDRET_BOX_TOP]);
				// DrawScroll is given seven visible rows, which matches the row loop below, so the
				// two must change together.
				DrawScroll(g,ret,ary1_.Size(),7,0,131072);

				g.SetColor(Graphics.GetColorOfRGB(60,100,200));
				if(page_==0) {
					g.DrawString("名前",ret[WNDRET_BOX_LEFT]+10,y);
					// The product column header appears when the list is unfiltered or filtered to
					// the shop type, because only shops fill that column.
					if(chipModel_==null||chipModel_.type_==data.ChipModel.TYPE_SHOP) {
						g.DrawString("商品",ret[WNDRET_BOX_RIGHT]-124,y);
					}
					if(chipModel_!=null) {
						int spec=chipModel_.GetSpec(0);
						// A GetSpec(0) result of -1 means there is no spec column header; any
						// other value indexes SPECEFFNAMES_LONG.
						if(spec!=-1) {
							g.DrawString(data.ChipModel.SPECEFFNAMES_LONG[spec],ret[WNDRET_BOX_RIGHT]-10,y,4);
						}
					}
				} else {
					g.DrawString("名前",ret[WNDRET_BOX_LEFT]+10,y);
					g.DrawString("年間利用",ret[WNDRET_BOX_RIGHT]-90,y,4);
					g.DrawString("先月利益",ret[WNDRET_BOX_RIGHT]-10,y,4);
				}
				// Rows start 7 px below the box top and advance 16 px each, so row i=2 is drawn at
				// top+39.
				y=ret[WNDRET_BOX_TOP]+7;
				for(var i=0;i<7;i++) {
					var id=scrollValue_+i;
					// The loop uses continue rather than break, so a short list simply leaves the
					// lower rows empty; with 3 entries and scrollValue_ 0, rows 3 to 6 draw
					// nothing.
					if(id>=ary1_.Size()) {
						continue;
					}
					var b=(game.Building)ary1_.ElementAt(id);
					var name=b.name_;
					// The highlight is filled before the text so that the name is drawn on top of
					// it.
					if(select_==id) {
						g.SetColor(apdat_.COLOR_SELECT_BG);
						g.FillRect(x-1,y-1,ret[WNDRET_BOX_RIGHT]-10-x+1,14);
					}
					int x1=x;
					// The touch area's tag combines the row index with the same flag value passed
					// to DrawScroll.
					GameView.AddTouch(g,11,x1-1,y-1,ret[WNDRET_BOX_RIGHT]-10-x1+2,14,131072|id);
					g.SetColor(30,30,30);
					g.DrawString(LF("10,,+1"),name,x,y);
					if(page_==0) {
						g.SetColor(30,30,30);
						if(b.model_.type_==data.ChipModel.TYPE_SHOP) {
							// A saleItem_ of -1 shows dashes, offset by the 20 px width the item
							// icon would otherwise take.
							if(b.saleItem_==-1) {
								g.DrawString(LF("10,,+1"),"------",ret[WNDRET_BOX_RIGHT]-124+20,y);
							} else {
								var it=apdat_.itemData_[b.saleItem_];
								apdat_.resCom_.DrawSeb(g,ret[WNDRET_BOX_RIGHT]-124,y-1,20,it.icon_);
								g.DrawString(LF("10,,+1"),it.name_,ret[WNDRET_BOX_RIGHT]-124+20,y);
							}
						}
						apdat_.DrawNumImage(g,44,b.GetSpec(1),ret[WNDRET_BOX_RIGHT]-10,y,0,4);
					} else {
						g.SetColor(30,30,30);
						g.DrawString(LF("10,,+1"),LT("<0>人", b.GetVisitorNum()),ret[WNDRET_BOX_RIGHT]-90,y,4);
						// Red is set only for negative profit; the next row resets the color at
						// its own start, so red does not carry over.
						if(b.lastMonthProfit_<0) {
							g.SetColor(200,0,0);
						}
						g.DrawString(LF("10,,+1"),YEN(b.lastMonthProfit_),ret[WNDRET_BOX_RIGHT]-10,y,4);
					}
					// The cursor marker is drawn only while this form is the top form.
					if(select_==id&&apdat_.IsTopForm(this)) {
						apdat_.resCom_.seb[11].Draw(g,x-10,y+6,apdat_.resCom_.img,-1);
					}
					y+=16;
				}
				y=GetBoxFooterY(ret[WNDRET_BOX_BOTTOM]);
				g.SetColor(Graphics.GetColorOfRGB(60,100,200));
				// Without a model filter, the footer shows the selected building's model name and
				// its map coordinates, joined by a tab into one LT argument.
				if(this.chipModel_!=null) {
					g.DrawString("タッチでその施設へ移動します",120,y,2);
				} else {
					var b=(game.Building)ary1_.ElementAt(select_);
					var m=b.model_;
					g.DrawString(m.name_,x,y);
					g.SetColor(30,30,30);
					g.DrawString(LT("住所(<0>,<1>)",b.mapchip_.xi_+"\t"+b.mapchip_.yi_),ret[WNDRET_BOX_RIGHT]-10,y,4);
				}

			} else if(type_==TYPE_UPKEEP) {
				var frm=WNDFLAG_BOX;
				int[] ret=DrawWindow(g,218,186,"維持費の詳細",8,24,21,frm);
				int x=ret[WNDRET_BOX_LEFT]+10;
				int y=GetBoxHeaderY(ret[WNDRET_BOX_TOP]);
				DrawScroll(g,ret,ary1_.Size(),7,0);

				g.SetColor(Graphics.GetColorOfRGB(60,100,200));
				g.DrawString("名前",ret[WNDRET_BOX_LEFT]+10,y,17);
				g.DrawString("建築",ret[WNDRET_BOX_RIGHT]-80,y,4);
				g.DrawString("維持費",ret[WNDRET_BOX_RIGHT]-10,y,4);
				y=ret[WNDRET_BOX_TOP]+7;
				for(var i=0;i<7;i++) {
					var id=scrollValue_+i;
					if(id>=ary1_.Size()) {
						continue;
					}
					var d=ary1_.ElementAt(id);
					var b=(int[])d;
					if(b[0]==0) {
						g.SetColor(Graphics.GetColorOfRGB(30,30,30));
						g.DrawString(LF("10,,+1"),apdat_.chipModels_[b[1]].name_,x,y,17);

						g.SetColor(Graphics.GetColorOfRGB(30,30,30));
						g.DrawString(LF("10,,+1"),JString.ValueOf(b[2]),ret[WNDRET_BOX_RIGHT]-86,y,4);
						g.SetColor(Graphics.GetColorOfRGB(30,30,30));
						g.DrawString(LF("10,,+1"),YEN(b[3]),ret[WNDRET_BOX_RIGHT]-10,y,4);
					} else {
						var ch=apdat_.characters_[b[1]];
						apdat_.DrawHuman(g,x+8,y+12,1,1,ch.id_);
						g.SetColor(Graphics.GetColorOfRGB(30,30,30));
						g.DrawString(LF("10,,+1",g,ch.name_,72),ch.name_,x+20,y,17);

						g.SetColor(Graphics.GetColorOfRGB(30,30,30));
						g.DrawString(LF("10,,+1"),YEN(b[3]),ret[WNDRET_BOX_RIGHT]-10,y,4);
					}
					y+=16;
				}
				x=ret[WNDRET_BOX_LEFT]+5;
				y=GetBoxFooterY(ret[WNDRET_BOX_BOTTOM]);
				g.SetColor(Graphics.GetColorOfRGB(60,100,200));
				g.DrawString("合計",ret[WNDRET_BOX_LEFT]+10,y,17);
				g.SetColor(Graphics.GetColorOfRGB(0,0,0));
				// The totals come from value1_ and value2_ and are not summed from the rows here.
				g.DrawString(JString.ValueOf(this.value1_),ret[WNDRET_BOX_RIGHT]-86,y,4);
				g.DrawString(YEN(value2_),ret[WNDRET_BOX_RIGHT]-10,y,4);
			} else if(type_==TYPE_SORT_MENU) {
				DrawMenu(g,2);

			} else if(type_==TYPE_ANIMAL) {
				// list1_ holds character indices; page_ selects the one shown, and list1_.Length
				// is passed as the page count.
				int[] ret=DrawWindow(g,218,154,"動物の情報",8,24,21,WNDFLAG_BOX,page_,list1_.Length);
				int x=ret[WNDRET_BOX_LEFT]+10;
				int y=GetBoxHeaderY(ret[WNDRET_BOX_TOP]);
				var ch=apdat_.characters_[list1_[page_]];

				y=GetBoxHeaderY(ret[WNDRET_BOX_TOP]);
				g.SetColor(0,0,0);
				g.DrawString(ch.name_,120,y,2);

				y=ret[WNDRET_BOX_TOP]+9+4;
				{
					int x1=x;
					int y1=y;

					x1=x+22;
					var id=apdat_.GetEquipSeb(ch,26);
					apdat_.DrawHuman(g,x1,y+28,id,apdat_.GetBodyFrame(ch,3,loopCounter_,false,0),ch.id_);
				}

				{
					int x1=80;
					int y1=y;
					var x2=ret[WNDRET_BOX_RIGHT]-10-x1;
					// For characters passing Check(8), the stats come from the first category-4
					// item whose equipSpecial_ is {1, ch.id_}. Only nonzero stats are listed,
					// positive ones with a plus sign and negative ones in red.
					if(ch.Check(8)) {
						// データベースから馬の装備品を確認
						data.ItemData it=null;
						for(var i=0;i<apdat_.itemData_.Length;i++) {
							var item=apdat_.itemData_[i];
							if(item.category_==4&&item.equipSpecial_[0]==1&&item.equipSpecial_[1]==ch.id_) {
								it=item;
								break;
							}
						}
						for(var i=0;i<it.equipStatus_.Length;i++) {
							if(it.equipStatus_[i]==0) {
								continue;
							}
							g.SetColor(60,100,200);
							g.DrawString(data.Character.STATUSNAME[i],x1,y1);
							g.SetColor(30,30,30);
							if(it.equipStatus_[i]<0) {
								g.SetColor(200,0,0);
							}
							g.DrawString(LF(",+10"),(it.equipStatus_[i]<=0?string.Empty:"+")+it.equipStatus_[i],x1+40,y1);
							y1+=17;
						}
					} else {
						// Otherwise each status in OFFHP_STATUS gets a gauge scaled to STATUSMAX.
						// Status 0 uses gauge type 2 and the rest use type 1.
						for(var i0=0;i0<data.Character.OFFHP_STATUS.Length;i0++) {
							var status=data.Character.OFFHP_STATUS[i0];
							int x2a=x1;

							g.SetColor(60,100,200);
							g.DrawString(data.Character.STATUSNAME_2CHARA[status],x2a,y1);
							var x3=x2a+24+2;
							var x4=ret[WNDRET_BOX_RIGHT]-10-18-4;
							int type=1;
							if(status==0) {
								type=2;
							}
							apdat_.DrawRankingGauge(g,x3,y1,x4-x3,ch.GetStatus(status),data.Character.STATUSMAX[status],type);
							g.SetColor(30,30,30);
							g.DrawString(ch.GetStatus(status),ret[WNDRET_BOX_RIGHT]-10,y1,4);
							y1+=17;
						}
					}
				}

				// ステータス下の、技、能力
				x=ret[WNDRET_BOX_LEFT]+10;
				int hw=ret[WNDRET_BOX_RIGHT]-10-x;
				// The skill box sits 53 px below the box top and is 35 px tall, split into two 17
				// px rows.
				y=ret[WNDRET_BOX_TOP]+9+4+40;
				int labelRight=x+17;
				// The Japanese layout adds a 17 px label column with both labels. Other languages
				// show only the skill label, move labelRight 15 px further right, and center the
				// explanation on the box's midpoint.
				if(Jp()) {
					g.SetColor(apdat_.COLOR_RULED_LINE);
					g.DrawRect2(x-1,y-3,hw+2,35);
					g.DrawLine(labelRight,y-3,labelRight,y-2+(12+6-2)+17,1);

					g.SetColor(255,255,255);
					g.FillRect(x,y-2,labelRight-x,33);
					g.SetColor(apdat_.COLOR_RULED_LINE);
					g.DrawLine(labelRight,y-3+17,x+hw-1,y-3+17,1);

					g.SetColor(Graphics.GetColorOfRGB(60,100,200));
					g.DrawString(LT("技 ").Trim(),x+(labelRight-x)/2+1,y+1,2);
					g.DrawString(LT("能 ").Trim(),x+(labelRight-x)/2+1,y+17-1,2);

					g.SetColor(Graphics.GetColorOfRGB(30,30,30));
					if(ch.skill_==-1) {
						g.DrawString("-",labelRight+(x+hw-labelRight)/2+1,y,2);
					} else {
						var sk=ch.GetSkill();
						apdat_.resCom_.DrawSeb(g,labelRight+2,y-1,20,sk.icon_);
						g.DrawString(sk.name_,labelRight+18,y);
						g.SetColor(30,30,30);
						g.DrawString2(LF("10,,+1"),sk.explain_,labelRight+2+(x+hw-(labelRight+2))/2,y+17,2);
					}
				} else {
					g.SetColor(apdat_.COLOR_RULED_LINE);
					g.DrawRect2(x-1,y-3,hw+2,35);
					g.SetColor(apdat_.COLOR_RULED_LINE);
					g.DrawLine(x,y-3+17,x+hw-1,y-3+17,1);

					g.SetColor(Graphics.GetColorOfRGB(60,100,200));
					g.DrawString(LT("技 ").Trim(),x+(labelRight-x)/2+1+5,y+1,2);
					labelRight+=15;

					g.SetColor(Graphics.GetColorOfRGB(30,30,30));
					if(ch.skill_==-1) {
						g.DrawString("-",labelRight+(x+hw-labelRight)/2+1,y,2);
					} else {
						var sk=ch.GetSkill();
						apdat_.resCom_.DrawSeb(g,labelRight+2,y-1,20,sk.icon_);
						g.DrawString(sk.name_,labelRight+20,y);
						g.SetColor(30,30,30);
						g.DrawString2(LF("10,,+1"),sk.explain_,x+hw/2+1,y+17,2);
					}
				}

				y=GetBoxFooterY(ret[WNDRET_BOX_BOTTOM]);
				g.SetColor(Graphics.GetColorOfRGB(60,100,200));
				if(ch.Check(8)) {
					g.DrawString("装備した人が騎乗出来ます",120,y,2);
				} else {
					g.DrawString("装備すると戦闘に参加します",120,y,2);
				}
			} else if(type_==TYPE_TRAVELER) {
				int[] ret=DrawWindow(g,208,122,"旅人の情報",8,24,21,WNDFLAG_BOX);
				int x=ret[WNDRET_BOX_LEFT]+10;
				int y=GetBoxHeaderY(ret[WNDRET_BOX_TOP]);
				var ch=human_.GetCharacter();

				y=GetBoxHeaderY(ret[WNDRET_BOX_TOP]);
				g.SetColor(0,0,0);
				g.DrawString(ch.name_,120,y,2);

				y=ret[WNDRET_BOX_TOP]+9+7;
				{
					int x1=x;
					int y1=y;

					x1=x+22;
					apdat_.DrawHuman(g,x1,y+28,5,apdat_.GetBodyFrame(5,loopCounter_),ch.id_);
				}

				{
					int x1=80;
					int y1=y;
					g.SetColor(60,100,200);
					g.DrawString(LF("10,,+1"),"訪れる頻度",x1,y1);
					var txt="";
					// GameMIN/5 truncates before multiplying. If GAMEMIN were 60, appearBase_ up
					// to 24 would count as frequent, up to 120 as normal, and anything above as
					// rare.
					if(ch.appearBase_<=(GAMEMIN/5)*2) {
						txt="多い";
					} else if(ch.appearBase_<=GAMEMIN/5*10) {
						txt="普通";
					} else {
						txt="少ない";
					}
					g.SetColor(30,30,30);
					g.DrawString(LF("10,,+1"),txt,ret[WNDRET_BOX_RIGHT]-10,y1,4);
					y1+=17;

					// 累積費用
					var spent=0;
					// The amount spent is the sum of element 2 of every buyLog_ entry, recomputed
					// on each draw.
					for(var i=0;i<human_.buyLog_.Size();i++) {
						var log=human_.buyLog_.ElementAt(i);
						spent+=log[2];
					}
					int x2a=x1;
					g.SetColor(60,100,200);
					g.DrawString(LF("10,,+1"),"使った金額",x2a,y1);
					g.SetColor(30,30,30);
					g.DrawString(LF("10,,+1"),YEN(spent),ret[WNDRET_BOX_RIGHT]-10,y1,4);
					y1+=17;
				}

				y=GetBoxFooterY(ret[WNDRET_BOX_BOTTOM]);
				g.SetColor(Graphics.GetColorOfRGB(60,100,200));
				g.DrawString("旅人はお店で買い物をします",120,y,2);
				GameView.AddTouch(2);
			}
		}

		/// <summary>
		/// This overload forwards to the fuller DrawCharaList with null as the last argument.
		/// </summary>
		private void DrawCharaList(Graphics g,int[] wnd,int pageId,int[] list,int showMax) {
			DrawCharaList(g,wnd,pageId,list,showMax,null);
		}
	}
}
