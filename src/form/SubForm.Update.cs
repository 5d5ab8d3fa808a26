/*
 * Runs one frame of input and state handling for a SubForm, choosing behaviour by type_: yes/no
 * dialogs, nested menus, talk text, settings, manual pages, saving, the build list, building and
 * character details, the shop, war preparation and the lab. Each branch reads keys from canvas_
 * and soft-label presses from apdat_, updates the form's own cursor fields (select_, page_,
 * scrollValue_, frame_) and game data reached through apdat_, then pushes a child form, pops
 * itself, or falls through. A child kept in dialog_ is inspected on a later frame, once this form
 * runs again: its result_, type_, page_, list1_ or selectList_ decide what follows, and dialog_ is
 * then cleared. Types with no branch here go to UpdateVillageWindows; every branch that does not
 * return ends with SetSoftlabel and returns true.
 */
using panel = kfw.panel;
using dalviren = kfw;
using System;
using Config = cfg.MyConfig;
using bririlin.unity.ui;

namespace form
{
    public partial class SubForm : MyFormBase
    {
        /// <summary>
        /// Returns whatever the Push, Pop or form-manager call that ends a branch returns; when a
        /// branch ends without such a call, or during the wait countdown, it returns true.
        /// </summary>
        public override bool Update()
        {
            base.Update();
            // Called on every frame for every form type, before the wait countdown and before any
            // type-specific input is read.
            OfflinePay.PayForRemoveAD();
            // This local is only used by the dialog-type branch below; every other branch goes
            // through the formMan_ field instead.
            FormManager formMan = FormManager.GetInstance();
            // Cleared at the start of every update, before the wait check, so a value set earlier
            // does not last past this frame.
            untilActiveHide_ = false;

            // wait_ holds frames in which the form only redraws everything and ignores input. For
            // example, with wait_ = 3, the first two updates draw and return early. The third
            // update draws, brings wait_ to 0 and then carries on with input handling in that same
            // frame.
            if (wait_ > 0) {
                formMan_.DrawAllForms();

                wait_--;
                if (wait_ > 0) return true;
            }

            // Counts how many of the four directions are held. If two or more are held at once,
            // such as UP with LEFT giving check = 2, the key buffer is cleared before any branch
            // reads the arrows.
            int check = 0;

            if (canvas_.CheckKeyState(Key.UP)) check++;
            if (canvas_.CheckKeyState(Key.DOWN)) check++;
            if (canvas_.CheckKeyState(Key.LEFT)) check++;
            if (canvas_.CheckKeyState(Key.RIGHT)) check++;
            if (check > 1) canvas_.ClearKeyBuffer();

            // The modulo keeps the counter in 0..int.MaxValue-1 with no overflow: at
            // int.MaxValue-1 the sum is exactly int.MaxValue, and the remainder wraps it to 0. The
            // talk branch reads this counter to hold back its text for the first updates.
            loopCounter_ = (loopCounter_ + 1) % int.MaxValue;
            // jingle_ is a one-shot request. It is played here and reset to -1 straight away, so
            // it sounds on one frame only.
            if (jingle_ != -1) apdat_.PlayJingle(jingle_);
            jingle_ = -1;

            // These two seb entries are advanced on every update, whatever the form type.
            apdat_.resCom_.seb[10].Frame();
            apdat_.resCom_.seb[11].Frame();

            // Dialog types: left and right move the cursor through selectButtons_ with
            // wrap-around, A confirms, and soft label 2 closes the dialog.
            if (type_ == 1 || type_ == 15 || type_ == TYPE_DIALOG2) {
                if (canvas_.CheckKeyRepeat(Key.RIGHT)) {
                    select_ = (select_ + 1) % selectButtons_.Length;
                }
                else if (canvas_.CheckKeyRepeat(Key.LEFT)) {
                    // Adding the length before the modulo keeps the index non-negative. With 2
                    // buttons and select_ 0, Left gives (0 - 1 + 2) % 2 = 1.
                    select_ = (select_ - 1 + selectButtons_.Length) % selectButtons_.Length;
                }
                else if (canvas_.CheckKeyPulse(Key._A) || (Config.DEBUG_CMD && canvas_.CheckKeyState(Key._D))) {
                    // The confirmed button index is left in result_ for the parent, which reads it
                    // through its dialog_ reference. Index 0 is the first button.
                    result_ = select_;
                    formMan.Pop();

                    // A type 15 dialog answered with the first button also opens a help page in
                    // the browser; Jp() picks which of two pages is opened.
                    if (type_ == 15 && result_ == 0) {
                        if (Jp()) {
                            Canvas.OpenBrowser("http://support-site.example/android/faq.html#licence");
                        }
                        else {
                            Canvas.OpenBrowser("http://support-site.example/android/en/faq.html#licence");
                        }
                    }
                }
                else if (apdat_.IsPushSoftLabel(2)) {
                    formMan.Pop();
                }
            }
            else if (type_ == 2) {
                // Main menu. Submenus are placed 81 pixels to the right of this form. FrameMenu
                // returns null until an item is chosen; element 0 is then the item id and element
                // 1 the second value read as lastSid.
                int subx = x_ + 81;
                int suby = y_;
                int[] frmret = FrameMenu();

                if (frmret != null) {
                    int lastMt = frmret[0];
                    int lastSid = frmret[1];

                    // Each item id opens its own child form. Items that push without returning
                    // fall through to RemoveAllMenuForms below, which closes the menu chain. Items
                    // 12, 10 and 0 return straight after pushing a submenu, so the menu stays open
                    // beneath it.
                    if (lastMt == 11) {
                        Push(new SubForm(17)); // BuildSelect
                    }
                    else if (lastMt == 12) {
                        return Push(MakeSubMenu(5, subx, suby, select_));
                    }
                    else if (lastMt == 16) {
                        apdat_.frmGame_.ChangeState(7);
                        return Pop();
                    }
                    else if (lastMt == 18) {
                        Push(new SubForm(29)); // Shop
                    }
                    else if (lastMt == 19) {
                        // save_.ints[25] holds the id of the item under research, or -1 when
                        // nothing is being researched; the lab branch sets it together with
                        // progress ints[26] = 0. When research is running, event 154 is given the
                        // item name and the percentage done instead of opening the lab.
                        if (apdat_.save_.ints[25] != -1) {
                            data.ItemData item = apdat_.itemData_[apdat_.save_.ints[25]];
                            // The percentage uses integer division. For example, 30 units of
                            // progress on a labTimeMax_ of 120 gives 30 * 100 / 120 = 25.
                            apdat_.ExecEvent(154, item.name_ + "\t" + (apdat_.save_.ints[26] * 100 / item.labTimeMax_));
                        }
                        else {
                            Push(new SubForm(32)); // Lab
                        }
                    }
                    else if (lastMt == 25) {
                        SubForm sf = new SubForm(33);
                        Push(sf);
                    }
                    else if (lastMt == 10) {
                        return Push(MakeSubMenu(3, subx, suby, select_));
                    }
                    else if (lastMt == 0) {
                        return Push(MakeSubMenu(4, subx, suby, select_));
                    }
                    else if (lastMt == 36) {
                        // Logs the press and reports the click through OfflinePay before pushing
                        // the TYPE_REMOVE_AD form.
                        Debug.LogWarning("点击了SubForm界面的去广告按钮===========");
                        OfflinePay.ClickButton("offline_ad_off_case0");

                        SubForm formTA = new SubForm(TYPE_REMOVE_AD);
                        Push(formTA);
                    }
                    // Reached by every item that did not return above, including ids with no
                    // match. Its return value becomes this update's result.
                    return apdat_.RemoveAllMenuForms();
                }
                else if (apdat_.IsPushSoftLabel(3)) {
                    Push(new SubForm(10));
                    return apdat_.RemoveAllMenuForms();
                }
            }
            else if (type_ == 3) {
                // Second-level menu. Item 35 only opens its form when lastSid is 1. Every chosen
                // item, matched or not, ends by closing the menu chain.
                int[] frmret = FrameMenu();

                if (frmret != null) {
                    int lastMt = frmret[0];
                    int lastSid = frmret[1];

                    if (lastMt == 20) {
                        Push(new SubForm(36)); // Sort
                    }
                    else if (lastMt == 21) {
                        Push(new SubForm(TYPE_VILLAGE));
                    }
                    else if (lastMt == 23) {
                        Push(new SubForm(TYPE_FACILITY_GROUP_LIST));
                    }
                    else if (lastMt == 24) {
                        Push(new SubForm(TYPE_REPORT));
                    }
                    else if (lastMt == 35 && lastSid == 1) {
                        Push(new SubForm(TYPE_ANIMAL));
                    }

                    // Reached for every non-null menu result in this branch, including ids with no
                    // match.
                    return apdat_.RemoveAllMenuForms();
                }
            }
            else if (type_ == 5) {
                // In this submenu a chosen item only acts when lastSid is 1. A result with any
                // other lastSid falls through without closing the menu.
                int[] frmret = FrameMenu();

                if (frmret != null) {
                    int lastMt = frmret[0];
                    int lastSid = frmret[1];

                    if (lastSid == 1) {
                        if (lastMt == 15) {
                            // Items 13, 14 and 15 all open the type 22 character list, with the
                            // menu id stored in arg1_. That list later copies arg1_ into the type
                            // 21 detail forms it opens.
                            SubForm sub = new SubForm(22);
                            sub.arg1_ = 15;
                            Push(sub);
                        }
                        else if (lastMt == 14) {
                            SubForm sub = new SubForm(22);
                            sub.arg1_ = 14;
                            Push(sub);
                        }
                        else if (lastMt == 17) {
                            SubForm sub = new SubForm(28);
                            Push(sub);
                        }
                        else if (lastMt == 13) {
                            SubForm sub = new SubForm(22);
                            sub.arg1_ = 13;
                            Push(sub);
                        }

                        return apdat_.RemoveAllMenuForms();
                    }
                }
            }
            else if (type_ == 4) {
                // System menu. A confirmation pushed from here is checked when this form runs
                // again: result_ 0 acts on its dialogId_, and any other result just clears dialog_
                // so the menu carries on.
                if (dialog_ != null) {
                    if (dialog_.result_ == 0) {
                        // dialogId_ 99 opens the site URL. 100 is set by the return-to-title
                        // prompt below and swaps to the title form. Any other id, such as the
                        // default one on the quit prompt, removes all forms.
                        if (dialog_.dialogId_ == 99) {
                            dialog_ = null;

                            Canvas.OpenBrowser(GameDefines.URL_SITE);
                        }
                        else if (dialog_.dialogId_ == 100) {
                            dialog_ = null;

                            return formMan_.ChangeCurrentForm(apdat_.frmTitle_, false);
                        }
                        else {
                            return formMan_.RemoveAllForms();
                        }
                    }

                    dialog_ = null;
                }

                int[] frmret = FrameMenu();

                if (frmret != null) {
                    int lastMt = frmret[0];
                    int lastSid = frmret[1];

                    // Chosen items push their screens and then fall through to RemoveAllMenuForms,
                    // except where a return leaves the menu open under a dialog.
                    if (lastMt == 1) {
                        Push(new SubForm(10));
                    }
                    else if (lastMt == 2) {
                        Push(new SubForm(8));
                    }
                    else if (lastMt == 3) {
                        Push(new SubForm(9));
                    }
                    else if (lastMt == 4) {
                        // When TRIAL_VERSION is set, the high-score item shows a talk form in
                        // place of RankForm.
                        if (Config.TRIAL_VERSION) {
                            return Push(MakeTalkForm(0, "ハイスコアは<br>正式版でご利用頂けます!!", null));
                        }

                        Push(new RankForm());
                    }
                    else if (lastMt == 5) {
                        // When the SDK-quit flag is set, quitting is handed to the SDK call and no
                        // confirmation dialog is shown.
                        if (GameDefines.B_NeedCallSDKQuit) {
                            TalkingDataGA.DoSDKCallQuit();
                            return true;
                        }

                        dialog_ = MakeDialog("ゲームを終了します", BUTTONSTR_HAI_IIE, 1);
                        return Push(dialog_);
                    }
                    else if (lastMt == 9) {
                        // Tagging this dialog with id 100 makes a first-button answer go back to
                        // the title form, as handled at the top of this branch.
                        dialog_ = MakeDialog(En() ? "Return to the title screen without saving?" : "ゲームを保存せず\nタイトルへ戻りますか？", BUTTONSTR_HAI_IIE, 1);
                        dialog_.dialogId_ = 100;
                        return Push(dialog_);
                    }

                    return apdat_.RemoveAllMenuForms();
                }
                else if (apdat_.IsPushSoftLabel(5)) {
                    Canvas.OpenBrowser(GameDefines.URL_SITE);

                    return true;
                }
            }
            else if (type_ == 16) {
                // Save-slot choice. result_ is set before any confirmation is pushed, so when a
                // first-button answer pops this form, the parent reads 1 (overwrite) or 2 (new
                // game). Any other answer clears dialog_ and the menu stays.
                if (dialog_ != null) {
                    if (dialog_.result_ == 0) {
                        return Pop();
                    }
                    else {
                        dialog_ = null;
                    }
                }

                int[] frmret = FrameMenu();

                if (frmret != null) {
                    int lastMt = frmret[0];
                    int lastSid = frmret[1];

                    // Item 6 pops at once with result_ 0 and no confirmation.
                    if (lastMt == 6) {
                        result_ = 0;
                        return Pop();
                    }
                    else if (lastMt == 7) { /// 7:OVERWRETE
                        result_ = 1;
                        dialog_ = MakeDialog("今のセーブデータに\n上書きされます", BUTTONSTR_HAI_IIE, 1);
                        return Push(dialog_);
                    }
                    else if (lastMt == 8) { /// 8:NEW_GAME
                        result_ = 2;
                        dialog_ = MakeDialog("今のセーブデータは\n消えてしまいます", BUTTONSTR_HAI_IIE, 1);
                        return Push(dialog_);
                    }
                }
            }
            else if (type_ == 6) {
                // In-battle menu. A first-button answer in the pending dialog retires through the
                // action form and closes the whole menu chain.
                if (dialog_ != null) {
                    if (dialog_.result_ == 0) {
                        apdat_.frmAction_.Retire();
                        return apdat_.RemoveAllMenuForms();
                    }
                }

                int[] frmret = FrameMenu();

                if (frmret != null) {
                    int lastMt = frmret[0];
                    int lastSid = frmret[1];

                    if (lastMt == 2) {
                        Push(new SubForm(8));
                    }
                    else if (lastMt == 3) {
                        Push(new SubForm(9));
                    }
                    else if (lastMt == 22 && lastSid == 1) {
                        // The retreat item answers only when lastSid is 1. It pushes a yes/no
                        // prompt, which the check at the top of this branch answers on a later
                        // frame.
                        return Push("戦場から退却します", BUTTONSTR_HAI_IIE);
                    }

                    return apdat_.RemoveAllMenuForms();
                }
            }
            else if (type_ == 0) {
                // Talk window. frame_ counts updates since the form or its closing phase began.
                // mode_ 1 is the closing phase that talkType_ 4 enters after its last line.
                frame_++;

                if (mode_ == 1) {
                    if (talkType_ == 4 && frame_ == 1) {
                        apdat_.PlaySe(17);
                    }

                    // The closing phase runs the seb[5] animation at half speed, plus two more
                    // steps. For example, if GetMaxFrame returns 10, the form pops once frame_ / 2
                    // >= 12, which is at frame_ 24.
                    if (talkType_ == 4 && frame_ / 2 >= apdat_.resCom_.seb[5].GetMaxFrame() + 2) return Pop();
                    return true;
                }

                // talkType_ 1 plays the sound on its first frame; talkType_ 4 plays it when its
                // closing phase begins.
                if (talkType_ == 1 && frame_ == 1) {
                    apdat_.PlaySe(17);
                }

                bool got = true;

                // For talkType_ 1, the text layout is not advanced while the shared loopCounter_
                // is below 2.
                if (talkType_ == 1 && loopCounter_ < 2) {
                    got = false;
                }

                if (got) textLay_.Frame();
                apdat_.resCom_.seb[48].Frame();

                // If the current text has finished, A moves to the next line. If it has not, A
                // calls Flush on the text in progress instead.
                if (canvas_.CheckKeyPulse(Key._A) || (Config.DEBUG_CMD && canvas_.CheckKeyState(Key._D))) {
                    if (textLay_.IsEnd()) {
                        // Order of fallbacks: the next entry of textAry_ first; then, when
                        // nextIndex_ is -1, the end of the talk; otherwise the linked talk entry
                        // is loaded.
                        textIdx_++;

                        if (textIdx_ < textAry_.Length) {
                            textLay_.SetText(textAry_[textIdx_]);
                        }
                        else if (nextIndex_ == -1) {
                            if (talkType_ == 4) {
                                mode_ = 1;
                                frame_ = 0;
                            }
                            else {
                                return Pop();
                            }
                        }
                        else {
                            // A talk entry is tab-separated: field 0 is the character index, field
                            // 1 the next talk index, and the rest are text pages. talkArg_
                            // substitution runs before splitting. For example, "-1\t5\tA\tB" gives
                            // character -1, next index 5 and pages A and B.
                            string talk = main.AppData.talks_[nextIndex_];
                            if (talkArg_ != null) talk = apdat_.Replace(talk, talkArg_);
                            string[] tarr = bririlin.unity.util.StringUtil.Split(talk, "\t");
                            int humanCharaIndex = java.lang.JInteger.ParseInt(tarr[0]);

                            // A character index of -1 falls back to save_.ints[13], which the war
                            // branches fill from GetBattleForceTalker. If that is also -1,
                            // character 0 is used.
                            if (humanCharaIndex == -1) {
                                humanCharaIndex = apdat_.save_.ints[13];
                            }
                            if (humanCharaIndex == -1) {
                                humanCharaIndex = 0;
                            }

                            humanCharaIndex_ = humanCharaIndex;
                            nextIndex_ = java.lang.JInteger.ParseInt(tarr[1]);
                            // Copies every field after the first two into the new page array, then
                            // shows the first page.
                            textAry_ = new string[tarr.Length - 2];
                            java.lang.JSystem.Arraycopy(tarr, 2, textAry_, 0, tarr.Length - 2);
                            textIdx_ = 0;
                            textLay_.SetText(textAry_[textIdx_]);
                        }
                    }
                    else {
                        textLay_.Flush();
                    }
                }
            }
            else if (type_ == 7) {
                // Event pages ignore input until frame_ reaches 17. frame_ is not advanced in this
                // branch. The debug key forces the threshold.
                if (Config.DEBUG_CMD && canvas_.CheckKeyState(Key._D)) {
                    frame_ = 17;
                }

                if (frame_ >= 17) {
                    apdat_.resCom_.seb[48].Frame();

                    if (canvas_.CheckKeyPulse(Key._A) || (Config.DEBUG_CMD && canvas_.CheckKeyState(Key._D))) {
                        page_++;

                        // Each A press shows the next event page. The form pops after the last
                        // page, or when SetEvent throws; the exception is logged only when PRINT
                        // is set.
                        if (page_ < eventIds_.Length) {
                            try {
                                SetEvent(page_);
                            }
                            catch (Exception e) {
                                if (Config.PRINT) bririlin.unity.util.Log.Info(e);

                                return Pop();
                            }
                        }
                        else {
                            return Pop();
                        }
                    }
                }
            }
            else if (type_ == 8) { // 8:CONFIG
                // Settings screen. frame_ cycles 0..19. Up and down move through CONFIG_NAMES with
                // wrap-around.
                frame_ = (frame_ + 1) % 20;

                if (canvas_.CheckKeyRepeat(Key.UP)) {
                    select_ = (select_ - 1 + CONFIG_NAMES.Length) % CONFIG_NAMES.Length;
                }
                if (canvas_.CheckKeyRepeat(Key.DOWN)) {
                    select_ = (select_ + 1) % CONFIG_NAMES.Length;
                }

                // The stored value is turned into a display index before editing. Reversed entries
                // swap 0 and 1, and the orientation entry maps a stored -1 to 0 and any other
                // value to 1.
                int value = GetTouchValue(CONFIG_VALUES[select_], 0);
                if (CONFIG_VALUE_REVERSE[select_]) value = (value + 1) % 2;
                if (select_ == CONFIG_ORIENTATION) {
                    if (value == -1) {
                        value = 0;
                    }
                    else {
                        value = 1;
                    }
                }

                int valueBak = value;

                // Left and right cycle the index within CONFIG_VALUE_MAX[select_]. The speed entry
                // is locked while sysSave_.ints[11] is 0.
                if (!(select_ == CONFIG_SPEED && apdat_.sysSave_.ints[11] == 0)) {
                    if (canvas_.CheckKeyRepeat(Key.LEFT)) value = (value - 1 + CONFIG_VALUE_MAX[select_]) % CONFIG_VALUE_MAX[select_];
                    if (canvas_.CheckKeyRepeat(Key.RIGHT)) value = (value + 1) % CONFIG_VALUE_MAX[select_];
                }

                // The value is only written back when it changed, after undoing the display
                // mapping. For example, a reversed entry stored as 1 shows as 0; Right with a
                // maximum of 2 makes it 1, and it is stored as (1 + 1) % 2 = 0. For orientation,
                // index 0 stores -1 and index 1 stores the app's current orientation.
                if (valueBak != value) {
                    if (CONFIG_VALUE_REVERSE[select_]) value = (value + 1) % 2;
                    if (select_ == CONFIG_ORIENTATION) {
                        if (value == 0) {
                            value = -1;
                        }
                        else {
                            value = app_.GetOrientation();
                        }
                    }

                    SetTouchValue(CONFIG_VALUES[select_], value);
                }

                // Closing saves the system data first. A failed save is only logged, and only when
                // PRINT is set; the form pops either way.
                if (apdat_.IsPushSoftLabel(2)) {
                    try {
                        apdat_.SaveSystem();
                    }
                    catch (Exception e) {
                        if (Config.PRINT) bririlin.unity.util.Log.Info(e);
                    }

                    return Pop();
                }
            }
            else if (type_ == 9) {
                // Manual viewer. A or Right moves to the next page and Left to the previous one,
                // both wrapping over manualTexts_. The text is reset and flushed only when the
                // page actually changed.
                frame_ = (frame_ + 1) % 20;
                frame2_ = (frame2_ + 1) % int.MaxValue;
                int pageBak = page_;
                if (canvas_.CheckKeyPulse(Key._A) || canvas_.CheckKeyRepeat(Key.RIGHT)) page_ = (page_ + 1) % apdat_.manualTexts_.Length;
                if (canvas_.CheckKeyRepeat(Key.LEFT)) page_ = (page_ - 1 + apdat_.manualTexts_.Length) % apdat_.manualTexts_.Length;
                if (pageBak != page_) {
                    textLay_.SetText(apdat_.manualTexts_[page_]);
                    textLay_.Flush();
                }

                if (apdat_.IsPushSoftLabel(2, Key._A)) {
                    return Pop();
                }
            }
            else if (type_ == 10) {
                // Three-step save. State 0 only moves to 1, so the save runs one update after the
                // form opens. State 1 saves and sets text_ to a success message, or to a failure
                // message with saveLine_ and the exception. State 2 waits for soft label 2 or A.
                if (saveState_ == 0) {
                    saveState_ = 1;
                }
                else if (saveState_ == 1) {
                    try {
                        apdat_.SaveGame();
                        text_ = "ゲームセーブ完了";
                    }
                    catch (Exception e) {
                        if (Config.PRINT) bririlin.unity.util.Log.Info(e);
                        text_ = "セーブに失敗しました【" + apdat_.saveLine_ + "】" + e;
                    }

                    saveState_ = 2;
                }
                else if (saveState_ == 2 && apdat_.IsPushSoftLabel(2, Key._A)) {
                    return Pop();
                }
            }
            else if (type_ == 11) {
                // Paged text. Left and right wrap through pagesNum_ pages. A moves forward and
                // pops once it passes the last page, so A never wraps.
                frame_ = (frame_ + 1) % 20;
                if (canvas_.CheckKeyRepeat(Key.LEFT)) page_ = (page_ - 1 + pagesNum_) % pagesNum_;
                if (canvas_.CheckKeyRepeat(Key.RIGHT)) page_ = (page_ + 1 + pagesNum_) % pagesNum_;

                if (canvas_.CheckKeyPulse(Key._A) || (Config.DEBUG_CMD && canvas_.CheckKeyState(Key._D))) {
                    page_++;
                    if (page_ >= pagesNum_) return Pop();
                }

                if (apdat_.IsPushSoftLabel(2)) {
                    return Pop();
                }
            }
            else if (type_ == 12) {
                // Timed form. value1_ is the number of updates left; a starting value of 60 pops
                // on the 60th update, and a value already at 0 or below pops on the first.
                value1_--;

                if (value1_ <= 0) {
                    return Pop();
                }
            }
            else if (type_ == 13) {
                // Tally screen. Entries below POINT_PAGE[page_] count up one at a time: each
                // update adds POINT_ADD[select_]. Once the value reaches edPoints_[select_], or A
                // is pressed, it is set exactly to the target and the next entry starts. For
                // example, a target of 1000 with a step of 300 shows 300, 600, 900, then 1000.
                if (select_ < POINT_PAGE[page_]) {
                    edEffectPoints_[select_] = main.AppData.ClampMax(edEffectPoints_[select_] + POINT_ADD[select_], edPoints_[select_]);

                    if (edEffectPoints_[select_] >= edPoints_[select_] ||
                        canvas_.CheckKeyPulse(Key._A)) {
                        edEffectPoints_[select_] = edPoints_[select_];
                        select_++;
                    }
                }
                else if (canvas_.CheckKeyPulse(Key._A)) {
                    page_++;

                    // After the second page, edPoints_[10] is compared with the best total in
                    // sysSave_.lngs[0]. A higher total replaces the best and its name (from
                    // save_.strs[0]) and switches the event from 103 to 102. The event text is the
                    // name and the comma-formatted total joined by a tab.
                    if (page_ >= 2) {
                        int evId = 103;

                        if (apdat_.sysSave_.lngs[0] < edPoints_[10]) {
                            apdat_.sysSave_.lngs[0] = edPoints_[10];
                            apdat_.sysSave_.strs[0] = apdat_.save_.strs[0];
                            evId = 102;
                        }

                        apdat_.ExecEvent(evId, apdat_.save_.strs[0] + "\t" + main.AppData.CommaSeparate(edPoints_[10]), null);

                        // Marks the chips to carry over: attraction models whose state_ is 1. Null
                        // entries in chipModels_ are skipped.
                        for (int i = 0; i < apdat_.chipModels_.Length; i++) {
                            data.ChipModel model = apdat_.chipModels_[i];

                            if (model != null && model.type_ == data.ChipModel.TYPE_ATTRACTION && model.state_ == 1) {
                                apdat_.takeChips_[i] = true;
                            }
                        }

                        // Marks the characters to carry over: those for which CheckVillage holds,
                        // except type 3. The marks are then saved, event 104 runs and the form
                        // closes.
                        for (int i = 0; i < apdat_.characters_.Length; i++) {
                            data.Character chara = apdat_.characters_[i];

                            if (chara.CheckVillage() && chara.type_ != 3) {
                                apdat_.takeCharas_[i] = true;
                            }
                        }

                        apdat_.SaveTakeData();
                        apdat_.ExecEvent(104, null, null);
                        return Pop();
                    }
                }
            }
            else if (type_ == 17) {
                // Build list. Entries form a two-column grid: even select_ values are the left
                // column, odd ones the right, and the row is select_ / 2. Input is ignored until
                // frame_ reaches 3, but soft label 2 still works.
                formMan_.DrawAllForms();

                if (frame_ >= 3) {
                    // maxRow is really the highest allowed index. It is at least 5 and is forced
                    // odd, so the last row always has both cells. A category of 9 entries gives 8,
                    // raised to 9, which is indices 0..9 over five rows.
                    int maxRow = 5;
                    if (buildList_[buildCategory_].Length - 1 > maxRow) maxRow = buildList_[buildCategory_].Length - 1;
                    if (maxRow % 2 == 0) maxRow++;

                    int backCategory = buildCategory_;
                    int backSelect = select_;
                    int changeCategory = 0;

                    // Up moves one row, that is two indices. At the top it wraps to the last row
                    // while keeping the column. With maxRow 9, index 1 goes to 9, but index 0 goes
                    // to 9 and then, since the parity differs, to 8.
                    if (canvas_.CheckKeyRepeat(Key.UP)) {
                        if (select_ - 2 >= 0) {
                            select_ -= 2;
                        }
                        else {
                            int evenOdd = select_ % 2;
                            select_ = maxRow;

                            if (select_ % 2 != evenOdd) select_ = main.AppData.ClampMin(select_ - 1, 0);
                        }
                    }

                    // Down at the bottom wraps to 0 or 1, again keeping the column.
                    if (canvas_.CheckKeyRepeat(Key.DOWN)) {
                        if (select_ + 2 <= maxRow) {
                            select_ += 2;
                        }
                        else {
                            int evenOdd = select_ % 2;
                            select_ = 0;

                            if (select_ % 2 != evenOdd) select_ = main.AppData.ClampMax(select_ + 1, maxRow);
                        }
                    }

                    // Left from the right column moves to the left column; from the left column it
                    // moves to the previous category. Right works the same way in the other
                    // direction.
                    if (canvas_.CheckKeyRepeat(Key.LEFT)) {
                        if (select_ % 2 == 1) {
                            select_--;
                        }
                        else {
                            changeCategory = -1;
                        }
                    }
                    if (canvas_.CheckKeyRepeat(Key.RIGHT)) {
                        if (select_ % 2 == 0) {
                            select_++;
                        }
                        else {
                            changeCategory = 1;
                        }
                    }
                    // Categories cycle among three: (category + change + 3) % 3. The scroll is
                    // reset. Moving left lands on index 1, the right-hand cell of the first row,
                    // and moving right lands on index 0.
                    if (changeCategory != 0) {
                        buildCategory_ = (buildCategory_ + changeCategory + 3) % 3;
                        scrollValue_ = 0;
                        select_ = 0;

                        if (changeCategory == -1) select_++;
                    }

                    // Soft labels are refreshed only when the cursor or category changed. Real
                    // entries (build[0] >= 0) whose model has flag 64 get label 7 on the left,
                    // which opens the info form below; all others get this type's default pair
                    // from configData_.
                    if (backCategory != buildCategory_ || backSelect != select_) {
                        if (select_ < buildList_[buildCategory_].Length && buildList_[buildCategory_][select_][0] >= 0 && apdat_.chipModels_[buildList_[buildCategory_][select_][1]].Check(64)) {
                            SetSoftLabel(
                                main.AppData.softLabels_[7],
                                main.AppData.softLabels_[configData_[type_][1]]);
                        }
                        else {
                            SetSoftLabel(main.AppData.softLabels_[configData_[type_][0]], main.AppData.softLabels_[configData_[type_][1]]);
                        }
                    }

                    // Keeps the selected row inside a three-row window. For example, row 4 with
                    // scroll 0 sets scroll to 2, showing rows 2–4; moving back to row 1 sets
                    // scroll to 1.
                    int selectRow = select_ / 2;

                    if (selectRow >= scrollValue_ + 3) {
                        scrollValue_ = selectRow - 2;
                    }
                    if (selectRow < scrollValue_) {
                        scrollValue_ = selectRow;
                    }

                    // A on a padding cell past the end of the list does nothing. build[0] of -1
                    // starts demolish mode and -2 starts replace mode; each switches to the game
                    // form only if the mode call returns true.
                    if (canvas_.CheckKeyPulse(Key._A)) {
                        if (select_ < buildList_[buildCategory_].Length) {
                            int[] build = buildList_[buildCategory_][select_];

                            if (build[0] == -1) {
                                if (apdat_.frmGame_.DestructMode()) return formMan_.ChangeCurrentForm(apdat_.frmGame_, false);
                            }
                            else if (build[0] == -2) {
                                if (apdat_.frmGame_.ReplaceMode(null)) return formMan_.ChangeCurrentForm(apdat_.frmGame_, false);
                            }
                            else {
                                data.ChipModel model = apdat_.chipModels_[build[1]];
                                int price = model.price_;

                                // Models with flag 128 are counted stock, and an empty stock
                                // blocks building. The message depends on whether the map holds
                                // any of that model at all. Otherwise the price must be
                                // affordable.
                                if (model.Check(128 /* カウント */) && model.haveNum_ <= 0) {
                                    if (apdat_.map_.modelTable_[model.id_].Size() == 0) {
                                        return Push(MakeDialog("その施設は持っていません"));
                                    }
                                    return Push(MakeDialog("在庫がありません<br>既存の施設を撤去してください"));
                                }
                                else if (!apdat_.CheckMoney(price)) {
                                    return Push(MakeDialog("資金が足りません"));
                                }
                                else {
                                    // When BuildMode succeeds, the effect wait is reset and the
                                    // game form takes over. A one-time hint is then pushed for
                                    // game state 1 or 2; bits 512 and 1024 of save_.ints[11]
                                    // record that the hint was shown, so it never appears twice.
                                    if (apdat_.frmGame_.BuildMode(build[1], true)) {
                                        apdat_.frmGame_.buildEffectWait_ = 0;
                                        formMan_.ChangeCurrentForm(apdat_.frmGame_, false);

                                        if (apdat_.frmGame_.state_ == 1 && !bririlin.unity.util.BitUtil.Check(apdat_.save_.ints[11], 512)) {
                                            Push(MakeTalkForm(0, "画面をスクロールしながら建てる場所を選びます。建物をタッチしながら動かせば細かい調整もできます。", string.Empty));
                                            apdat_.save_.ints[11] |= 512;
                                        }
                                        else if (apdat_.frmGame_.state_ == 2 && !bririlin.unity.util.BitUtil.Check(apdat_.save_.ints[11], 1024)) {
                                            Push(MakeTalkForm(0, LT("これから<0>を敷きます!!<br>敷き始めたい場所をタッチで決めると、そのままドラッグで<0>を伸ばせます。", model.name_), string.Empty));
                                            apdat_.save_.ints[11] |= 1024;
                                        }

                                        return true;
                                    }
                                }
                            }
                        }
                    }
                    else if (apdat_.IsPushSoftLabel(7)) {
                        // Soft label 7 opens the type 18 info form for the model under the cursor,
                        // using select_ as an index into the current category.
                        SubForm sub = new SubForm(18);
                        sub.chipModel_ = apdat_.chipModels_[buildList_[buildCategory_][select_][1]];
                        return Push(sub);
                    }
                }

                // Checked even while frame_ is below 3, so the list can be closed before it
                // accepts other input.
                if (apdat_.IsPushSoftLabel(2)) {
                    return Pop();
                }
            }
            else if (type_ == 18) {
                // Building info. A type 19 child returns the chosen sale item, or -99 when
                // cancelled through its soft label 2; -99 leaves saleItem_ unchanged. A
                // first-button answer from a type 21 child closes this form too.
                if (dialog_ != null) {
                    if (dialog_.type_ == 19)
                    {
                        if (dialog_.result_ != -99) building_.saleItem_ = dialog_.result_;
                    }
                    else if (dialog_.type_ == 21 && dialog_.result_ == 0) {
                        return Pop();
                    }

                    dialog_ = null;
                }

                game.Human human = null;

                if (building_ != null && building_.human_ != null) {
                    human = building_.human_;
                }

                // Left and right cycle the tabs_ pages. A page change resets scroll and cursor so
                // the old position is not used on the new page.
                int pageBak = page_;

                if (canvas_.CheckKeyRepeat(Key.LEFT)) {
                    page_ = (page_ - 1 + tabs_.Length) % tabs_.Length;
                }

                if (canvas_.CheckKeyRepeat(Key.RIGHT)) {
                    page_ = (page_ + 1) % tabs_.Length;
                }

                if (pageBak != page_) {
                    scrollValue_ = 0;
                    select_ = 0;
                }

                int tab = tabs_[page_];

                // Soft label 9 opens a text-entry panel and returns true at once. The callback
                // runs later with the entered name; null is treated as cancel.
                if (apdat_.IsPushSoftLabel(9)) /* 名前を変える */ {
                    panel.MainPanel mainPanel = new panel.MainPanel(LT("施設の名前変更"), building_.name_, 10);
                    mainPanel.Show(canvas_, new dalviren.panel.MainPanel.OnFinishMethod(delegate (string name) {
                        data.StreamingData streamingData = data.StreamingData.GetInstance();

                        // A name containing a banned word pushes an error dialog and returns
                        // before the redraw. The name is only stored, and isNameChange_ set, when
                        // it differs from the current one.
                        if (name != null) {
                            if (streamingData.CheckIfHaveBanWord(name)) {
                                Push(MakeDialog("不可使用禁用词，请重试"));
                                return;
                            }

                            if (!building_.name_.Equals(name)) {
                                building_.name_ = name;
                                building_.isNameChange_ = true;
                            }
                        }

                        formMan_.DrawAllForms();
                    }));
                    return true;
                }
                else {
                    // Info tab: A acts by the building's model type. A shop opens the type 19
                    // sale-item list. A house with a resident opens that resident's type 21 form.
                    // Type 5 opens a type 36 form with the cursor preset to 1 for model 111 and 2
                    // for model 112.
                    if (tab == 0) // 情報
                    {
                        if (building_ != null && chipModel_.type_ == data.ChipModel.TYPE_SHOP && canvas_.CheckKeyPulse(Key._A))
                        {
                            dialog_ = new SubForm(19);
                            dialog_.chipModel_ = chipModel_;
                            dialog_.mapchip_ = mapchip_;
                            return Push(dialog_);
                        }
                        else if (building_ != null && chipModel_.type_ == data.ChipModel.TYPE_HOUSE && building_.human_ != null && canvas_.CheckKeyPulse(Key._A))
                        {
                            dialog_ = new SubForm(21);
                            dialog_.human_ = building_.human_;
                            return Push(dialog_);
                        }
                        else if (building_ != null && chipModel_.type_ == 5 && canvas_.CheckKeyPulse(Key._A))
                        {
                            SubForm sub = new SubForm(36);

                            if (chipModel_.id_ == 111) sub.select_ = 1;
                            if (chipModel_.id_ == 112) sub.select_ = 2;

                            return Push(sub);
                        }
                    }
                    else if (tab == 1)
                    {
                        // Second tab scrolls ary1_ seven rows at a time; the upper bound passed is
                        // size - 7, held at no less than 0. With 10 rows the bound is 3.
                        if (canvas_.CheckKeyRepeat(Key.UP)) {
                            scrollValue_ = main.AppData.ClampMin(scrollValue_ - 1, 0);
                        }
                        else if (canvas_.CheckKeyRepeat(Key.DOWN)) {
                            scrollValue_ = main.AppData.ClampMax(scrollValue_ + 1, main.AppData.ClampMin(ary1_.Size() - 7, 0));
                        }
                    }

                    if (apdat_.IsPushSoftLabel(2)) {
                        return Pop();
                    }
                }
            }
            else if (type_ == 19) {
                // Sale-item list with six visible rows. A pops with the item id under the cursor;
                // the soft label pops -99, which the building form reads as cancel.
                ScrollControl(list1_.Length, 6);

                if (canvas_.CheckKeyPulse(Key._A))
                    return Pop(list1_[select_]);
                else if (apdat_.IsPushSoftLabel(2))
                    return Pop(-99);
            }
            else if (type_ == 20) {
                // Territory view. A first-button answer from the type 30 war-prep child, with at
                // least one participant, starts the war: forces are prepared, the talker is stored
                // for later talks, event 134 runs, and a fade and a switch to form 3 are queued
                // before closing.
                if (dialog_ != null) {
                    if (dialog_.type_ == 30 && dialog_.result_ == 0 && dialog_.list1_.Length > 0)
                    {
                        data.LordData enemy = apdat_.lordData_[territoryData_.lord_];

                        WarReady(enemy, dialog_.list1_);

                        apdat_.save_.ints[13] = apdat_.GetBattleForceTalker();
                        apdat_.ExecEvent(134, territoryData_.name_, null);
                        apdat_.warMarchTimeMax_ = -1;
                        apdat_.frmAction_.lord_ = enemy;
                        apdat_.frmGame_.AddCommandFade(1);
                        apdat_.frmGame_.AddCommandChangeForm(3);

                        return Pop();
                    }
                    else if (dialog_.type_ == 1 && dialog_.result_ == 0) {
                        // A yes/no child of type 1 answered with the first button spends one deed
                        // from save_.ints[33] and opens this territory.
                        apdat_.save_.ints[33]--;
                        apdat_.frmGame_.OpenTerritory(territoryData_.id_);
                        return Pop();
                    }
                }

                // A: a territory without flag 32 can be bought with a deed, if save_.ints[33] is
                // above 0. One with flag 32 that has capture_ set opens war preparation against
                // its lord.
                if (canvas_.CheckKeyPulse(Key._A)) {
                    if (!territoryData_.Check(32)) {
                        if (apdat_.save_.ints[33] > 0) {
                            return Push("土地の権利証と交換します", BUTTONSTR_HAI_IIE);
                        }
                    }
                    else {
                        if (territoryData_.capture_) {
                            dialog_ = new SubForm(30);
                            dialog_.lordData_ = apdat_.lordData_[territoryData_.lord_];
                            return Push(dialog_);
                        }
                    }
                }
                else if (apdat_.IsPushSoftLabel(2)) {
                    return Pop(-99);
                }
            }
            else if (type_ == 21 || type_ == 28) {
                // Character detail; type 28 is the hiring variant. A first-button answer in its
                // confirmation pays the cost (SubMoney code 5), counts the hire in save_.ints[41],
                // and makes the character appear as a villager.
                if (dialog_ != null && type_ == 28 && dialog_.result_ == 0) {
                    data.Character chara = apdat_.characters_[list1_[page_]];

                    apdat_.SubMoney(chara.GetCost(), 5);
                    apdat_.save_.ints[41]++;
                    apdat_.frmGame_.AppearNewVillager(chara);
                    return Pop();
                }

                // Left and right page through the character ids in list1_. The active tab is read
                // through tab_, not page_.
                if (canvas_.CheckKeyRepeat(Key.LEFT)) {
                    page_ = (page_ - 1 + list1_.Length) % list1_.Length;
                }
                else if (canvas_.CheckKeyRepeat(Key.RIGHT)) {
                    page_ = (page_ + 1 + list1_.Length) % list1_.Length;
                }

                data.Character chara1 = apdat_.characters_[list1_[page_]];
                int tab = tabs_[tab_];

                // Tab 1 asks to hire if the cost is affordable. Tab 2 charges the level-up cost
                // before pushing the type 34 form, and does nothing at maximum level.
                if (tab == 1) {
                    if (canvas_.CheckKeyPulse(Key._A)) {
                        if (!apdat_.CheckMoney(chara1.GetCost())) {
                            return Push("お金が足りません");
                        }
                        else {
                            return Push(LT("<0>を支払い、<br>里の仲間に加えます", YEN(chara1.GetCost())), BUTTONSTR_HAI_IIE);
                        }
                    }
                    else if (apdat_.IsPushSoftLabel(2)) {
                        return Pop();
                    }
                }
                else if (tab == 2) {
                    if (canvas_.CheckKeyPulse(Key._A)) {
                        if (!chara1.CheckMaxLevel()) {
                            int price = chara1.GetLevelUpCost();

                            if (!apdat_.CheckMoney(price)) {
                                return Push("お金が足りません");
                            }

                            apdat_.SubMoney(price, 5);

                            SubForm sub = new SubForm(34);
                            sub.chara_ = chara1;
                            return Push(sub);
                        }
                    }
                    else if (apdat_.IsPushSoftLabel(2)) {
                        return Pop();
                    }
                }
                else {
                    // Equipment view. The cursor covers every slot plus one extra row, so with 3
                    // slots equipNum is 4. A on a slot opens TYPE_EQUIP with the slot index in
                    // page_; A on the extra row runs event 190.
                    int equipNum = chara1.equip_.Length + 1;

                    if (canvas_.CheckKeyRepeat(Key.UP)) {
                        select_ = (select_ - 1 + equipNum) % equipNum;
                    }
                    else if (canvas_.CheckKeyRepeat(Key.DOWN)) {
                        select_ = (select_ + 1 + equipNum) % equipNum;
                    }

                    if (canvas_.CheckKeyPulse(Key._A)) {
                        if (select_ < chara1.equip_.Length) {
                            SubForm sub = new SubForm(TYPE_EQUIP);
                            sub.chara_ = chara1;
                            sub.page_ = select_;
                            return Push(sub);
                        }
                        else {
                            apdat_.ExecEvent(190);
                        }
                    }
                    else {
                        if (apdat_.IsPushSoftLabel(2)) {
                            return Pop();
                        }
                        // Soft label 8 passes -1 to SetEquip for the slot under the cursor.
                        if (apdat_.IsPushSoftLabel(8)) { // 8:HAZUSU
                            chara1.SetEquip(select_, -1);
                        }
                    }
                }

                // Soft label 6 looks for the character on the map. If found, the game switches to
                // state 0 and starts catching that human. If not, a popup with id 100 replaces any
                // earlier one of that id. Either way the form pops with 0.
                if (apdat_.IsPushSoftLabel(6)) {
                    game.Human human = apdat_.SearchHuman(chara1.id_);

                    if (human != null) {
                        apdat_.frmGame_.ChangeState(0);
                        apdat_.frmGame_.StartCatch(human);
                        return Pop(0);
                    }
                    else {
                        apdat_.RemovePopupMessages(100);
                        apdat_.AddPopupMessage(0, LT("<co=200,0,0><0>さんは里にいません</co>", chara1.name_), 100, 22, 49, 0);
                        apdat_.frmGame_.ChangeState(0);
                        return Pop(0);
                    }
                }
            }
            else if (type_ == 22 || type_ == TYPE_TAKECHARA) {
                // Character list. Back from TYPE_EQUIP, value1_ takes the slot the child last
                // showed. Back from a type 21 detail, a first-button answer closes this list;
                // otherwise the cursor follows the character the detail view paged to, and
                // scrolling is adjusted for seven rows.
                if (dialog_ != null) {
                    if (dialog_.type_ == TYPE_EQUIP) { // 装備
                        value1_ = dialog_.page_;
                    }
                    else {
                        if (dialog_.type_ == 21 && dialog_.result_ == 0) return Pop();

                        select_ = dialog_.page_;
                        ScrollUpdate(list1_.Length, 7);
                    }

                    dialog_ = null;
                }

                ScrollControl(list1_.Length, 7);

                // Tab 8 is a four-column slot view, with value1_ in 0..3. Stepping past either end
                // moves to the neighbouring tab; for example, value1_ 3 plus Right becomes 4, is
                // set back to 3, and the next tab opens.
                if (tabs_[page_] == 8) {
                    if (canvas_.CheckKeyRepeat(Key.LEFT)) {
                        value1_--;
                    }
                    else if (canvas_.CheckKeyRepeat(Key.RIGHT)) {
                        value1_++;
                    }

                    if (value1_ < 0) {
                        value1_ = 0;
                        page_ = (page_ - 1 + tabs_.Length) % tabs_.Length;
                    }
                    else if (value1_ >= 4) {
                        value1_ = 3;
                        page_ = (page_ + 1 + tabs_.Length) % tabs_.Length;
                    }
                }
                else {
                    // Entering tab 8 from its right side starts on slot 3, and from its left side
                    // on slot 0.
                    if (canvas_.CheckKeyRepeat(Key.LEFT)) {
                        page_ = (page_ - 1 + tabs_.Length) % tabs_.Length;
                        if (tabs_[page_] == 8) value1_ = 3;
                    }
                    else if (canvas_.CheckKeyRepeat(Key.RIGHT)) {
                        page_ = (page_ + 1 + tabs_.Length) % tabs_.Length;
                        if (tabs_[page_] == 8) value1_ = 0;
                    }
                }

                // In TYPE_TAKECHARA mode, A pops with the list index under the cursor. Otherwise
                // tab 8 opens equipment for that character at slot value1_, and other tabs open
                // its type 21 detail.
                if (canvas_.CheckKeyPulse(Key._A)) {
                    if (type_ == TYPE_TAKECHARA) {
                        return Pop(select_);
                    }
                    else {
                        int tab = tabs_[page_];

                        if (tab == 8) {
                            dialog_ = new SubForm(TYPE_EQUIP);
                            dialog_.chara_ = apdat_.characters_[list1_[select_]];
                            dialog_.page_ = value1_;
                            return Push(dialog_);
                        }
                        else {
                            dialog_ = new SubForm(21);
                            dialog_.list1_ = list1_;
                            dialog_.page_ = select_;
                            dialog_.arg1_ = arg1_;
                            dialog_.arg2_ = -1;

                            // arg2_ is -1 for every tab except tab 2, which passes 0.
                            if (tab == 2) dialog_.arg2_ = 0;

                            return Push(dialog_);
                        }
                    }
                }
                else if (apdat_.IsPushSoftLabel(2)) {
                    return Pop();
                }
                else if (apdat_.IsPushSoftLabel(16)) {
                    // The sort menu is given the same list1_ and selectList_ array references this
                    // form uses.
                    SubForm sub = new SubForm(TYPE_SORT_MENU);
                    sub.list1_ = list1_;
                    sub.selectList_ = selectList_;
                    return Push(sub);
                }
            }
            else if (type_ == 31) {
                // Participant picker. A toggles the mark on the entry under the cursor, and the
                // left/right tab keys wrap through tabs_.
                ScrollControl(list1_.Length, 6);

                if (canvas_.CheckKeyRepeat(Key.LEFT)) {
                    page_ = (page_ - 1 + tabs_.Length) % tabs_.Length;
                }
                else if (canvas_.CheckKeyRepeat(Key.RIGHT)) {
                    page_ = (page_ + 1 + tabs_.Length) % tabs_.Length;
                }

                if (canvas_.CheckKeyPulse(Key._A)) {
                    selectList_[select_] = !selectList_[select_];
                }
                else {
                    if (apdat_.IsPushSoftLabel(2)) {
                        // Confirming counts the marked entries and checks them against
                        // GetBattleForceMax for lordData_; -1 means no limit. Too many shows a
                        // message; otherwise the form pops and the type 30 parent rebuilds its
                        // list from these marks.
                        int contNum = 0;
                        int contPrice = 0;

                        for (int i = 0; i < selectList_.Length; i++) {
                            if (!selectList_[i]) continue;

                            contPrice += apdat_.characters_[list1_[i]].GetCost();
                            contNum++;
                        }

                        int availMax = apdat_.GetBattleForceMax(lordData_);

                        if (availMax != -1 && contNum > availMax) {
                            return Push("参加出来る最大人数を<br>超えています");
                        }

                        return Pop();
                    }
                    else if (apdat_.IsPushSoftLabel(14)) {
                        // Soft label 14 opens the detail of the entry under the cursor, unless
                        // that entry's id is -1.
                        if (list1_[select_] != -1) {
                            SubForm sub = new SubForm(21);
                            sub.list1_ = list1_;
                            sub.page_ = select_;
                            return Push(sub);
                        }
                    }
                    else if (apdat_.IsPushSoftLabel(16)) {
                        SubForm sub = new SubForm(TYPE_SORT_MENU);
                        sub.list1_ = list1_;
                        sub.selectList_ = selectList_;
                        // Same sort menu as the character list, but with arg1_ 1.
                        sub.arg1_ = 1; // not SORT
                        return Push(sub);
                    }
                }
            }
            else if (type_ == 23 || type_ == 24 || type_ == 25 || type_ == 26) {
                // Timed screens: A is ignored until frame_ reaches 27, which this branch does not
                // advance. The debug key forces the threshold.
                if (Config.DEBUG_CMD && canvas_.CheckKeyState(Key._D)) {
                    frame_ = 27;
                }

                if (frame_ >= 27) {
                    apdat_.resCom_.seb[48].Frame();

                    if (canvas_.CheckKeyPulse(Key._A) || (Config.DEBUG_CMD && canvas_.CheckKeyState(Key._D))) {
                        return Pop();
                    }
                }
            }
            else if (type_ == 27) {
                // Lord list. A first-button answer from the type 30 war-prep child starts a
                // campaign with its participant ids. Attacking a type 3 lord resets
                // save_.ints[51]. The forces are prepared before any event.
                if (dialog_ != null) {
                    if (dialog_.result_ == 0) {
                        data.LordData enemy = apdat_.lordData_[list1_[page_]];
                        int[] ids = dialog_.list1_;

                        if (enemy.type_ == 3) {
                            apdat_.save_.ints[51] = 0;
                        }

                        WarReady(enemy, ids);

                        // Lord types 1 and 5 only run an event here: 123 when no one was sent,
                        // otherwise 122 or 192 with the talker stored. Neither queues the fade or
                        // the form change.
                        if (enemy.type_ == 1) {
                            if (ids.Length == 0) {
                                apdat_.ExecEvent(123);
                            }
                            else {
                                apdat_.save_.ints[13] = apdat_.GetBattleForceTalker();
                                apdat_.ExecEvent(122);
                            }
                        }
                        else if (enemy.type_ == 5) {
                            if (ids.Length == 0) {
                                apdat_.ExecEvent(123);
                            }
                            else {
                                apdat_.save_.ints[13] = apdat_.GetBattleForceTalker();
                                apdat_.ExecEvent(192);
                            }
                        }
                        else {
                            // Other lord types store the talker and run event 155 (types 2 and 4)
                            // or 156 with the lord's name. They then clear the march time, set the
                            // lord on the action form, and queue a fade and a switch to form 3.
                            apdat_.save_.ints[13] = apdat_.GetBattleForceTalker();

                            if (enemy.type_ == 2) {
                                apdat_.ExecEvent(155, enemy.name_);
                            }
                            else if (enemy.type_ == 4) {
                                apdat_.ExecEvent(155, enemy.name_);
                            }
                            else {
                                apdat_.ExecEvent(156, enemy.name_);
                            }

                            apdat_.warMarchTimeMax_ = -1;
                            apdat_.frmAction_.lord_ = enemy;
                            apdat_.frmGame_.AddCommandFade(1);
                            apdat_.frmGame_.AddCommandChangeForm(3);
                        }

                        return Pop();
                    }
                    else {
                        dialog_ = null;
                    }
                }

                // Left and right page through the lord ids in list1_. The preview fighters are
                // rebuilt when missing or when the page changed.
                int pageBak = page_;
                if (canvas_.CheckKeyRepeat(Key.LEFT)) {
                    page_ = (page_ - 1 + list1_.Length) % list1_.Length;
                }
                else if (canvas_.CheckKeyRepeat(Key.RIGHT)) {
                    page_ = (page_ + 1 + list1_.Length) % list1_.Length;
                }

                if (apdat_.viewFighters_ == null || page_ != pageBak) {
                    apdat_.viewFighters_ = new bririlin.unity.util.FastVector();
                    data.LordData lord = apdat_.lordData_[list1_[page_]];

                    // One preview slot is made for each of the four soldier types, and empty slots
                    // stay as null so a slot's index equals its soldier type. If soldiersChara_ is
                    // -1, the first joined character of that soldier type is used; otherwise the
                    // first character of the series table entry.
                    for (int i = 0; i < 4; i++) {
                        data.Character chara = null;
                        if (lord.soldiersChara_[i] == -1) {
                            for (int j = 0; j < lord.joinCharacters_.Length; j++) {
                                if (lord.joinCharacters_[j][0] != -1 && apdat_.characters_[lord.joinCharacters_[j][0]].GetSoldierType() == i) {
                                    chara = apdat_.characters_[lord.joinCharacters_[j][0]];
                                    break;
                                }
                            }
                        }
                        else {
                            chara = data.Character.seriesTable_[lord.soldiersChara_[i]][0];
                        }

                        if (chara == null) {
                            apdat_.viewFighters_.AddElement(null);
                            continue;
                        }

                        battle.Fighter fighter = new battle.Fighter(0, chara.id_);
                        apdat_.viewFighters_.AddElement(fighter);

                        // A pet with flag 8 gets its own fighter, linked to the main fighter in
                        // both directions, and the main fighter's posture_ is set to 2. Only the
                        // main fighter is added to the vector.
                        data.Character def = chara.GetPet();

                        if (def != null && def.Check(8)) {
                            battle.Fighter fighterDef = new battle.Fighter(2, def.id_);
                            fighterDef.partner_ = fighter;
                            fighter.partner_ = fighterDef;
                            fighter.posture_ = 2;
                        }
                    }
                }

                // Advances every non-null preview fighter once per update.
                for (int i = 0; i < apdat_.viewFighters_.elementCount; i++) {
                    if (apdat_.viewFighters_.elementData[i] == null) continue;

                    battle.Fighter fighter = (battle.Fighter)apdat_.viewFighters_.elementData[i];
                    fighter.Update();
                    fighter.Move();
                }

                // Lord 0 opens the type 33 form. While no war is active (warLord_ -1), a type 3
                // lord with save_.ints[53] above 0 runs event 185, and a lord in state 1 opens war
                // preparation.
                if (canvas_.CheckKeyPulse(Key._A)) {
                    data.LordData enemy = apdat_.lordData_[list1_[page_]];

                    if (enemy.id_ == 0) {
                        SubForm sub = new SubForm(33);
                        return Push(sub);
                    }
                    else if (apdat_.warLord_ == -1 && enemy.type_ == 3 && apdat_.save_.ints[53] > 0) {
                        apdat_.ExecEvent(185);
                    }
                    else if (apdat_.warLord_ == -1 && enemy.state_ == 1) {
                        dialog_ = new SubForm(30);
                        dialog_.lordData_ = enemy;
                        return Push(dialog_);
                    }
                }
                else if (apdat_.IsPushSoftLabel(2)) {
                    return Pop();
                }
            }
            else if (type_ == 29) {
                // Shop. While the pending child reports 0, every update returns at once and input
                // is skipped. Any other answer clears dialog_.
                if (dialog_ != null) {
                    if (dialog_.result_ == 0) {
                        return true;
                    }
                    else {
                        dialog_ = null;
                    }
                }

                // frame_ cycles 0..19. On a tab change, the cursor keeps its row position on
                // screen (select_ - scrollValue_), passed through ClampMax with the last index of
                // the new tab, and the scroll is reset.
                frame_ = (frame_ + 1) % 20;

                int pageBak = page_;
                if (canvas_.CheckKeyRepeat(Key.LEFT)) page_ = (page_ - 1 + tabs_.Length) % tabs_.Length;
                if (canvas_.CheckKeyRepeat(Key.RIGHT)) page_ = (page_ + 1 + tabs_.Length) % tabs_.Length;

                if (pageBak != page_) {
                    select_ = main.AppData.ClampMax(select_ - scrollValue_, qary1_[page_].Size() - 1);
                    scrollValue_ = 0;
                }

                // qary1_ holds one vector of item ids per tab. An empty tab skips scrolling, and A
                // does nothing on it.
                java.util.Vector ary = qary1_[page_];

                if (ary.Size() > 0) {
                    ScrollControl(ary.Size(), 6);
                }

                if (canvas_.CheckKeyPulse(Key._A)) {
                    if (ary.Size() > 0) {
                        data.ItemData item = apdat_.itemData_[((java.lang.JInteger)ary.ElementAt(select_)).IntValue()];

                        if (!apdat_.CheckMoney(item.price_)) {
                            return Push(MakeDialog("お金が足りません"));
                        }
                        else {
                            // Buying charges the price (SubMoney code 3), raises the bought and
                            // stock counts, and calls RaisePrice. An item with a limited sale
                            // count loses one; when it reaches 0, every copy of its id is removed
                            // from all tabs.
                            apdat_.SubMoney(item.price_, 3);

                            item.buyNum_++;
                            item.stock_++;
                            item.RaisePrice();

                            if (item.saleNum_ > 0 && !item.infinitySale_) {
                                if ((item.saleNum_ = item.saleNum_ - 1) <= 0) {
                                    for (int i = 0; i < qary1_.Length; i++) {
                                        // The vector is walked backwards so that removing an
                                        // element does not shift entries that are still to be
                                        // checked.
                                        for (int j = qary1_[i].Size() - 1; j >= 0; j--) {
                                            int id = ((java.lang.JInteger)qary1_[i].ElementAt(j)).IntValue();

                                            if (id == item.id_) {
                                                qary1_[i].RemoveElementAt(j);
                                            }
                                        }
                                    }
                                }
                            }

                            // The purchase script runs after the stock and list updates.
                            SubForm subformBuy = apdat_.ExecuteScript(item.purchaseScript_, true);

                            // When tab 0 is left empty, event 115 runs, the new flags of items
                            // with a positive list2_ entry are cleared, and the shop closes.
                            // Otherwise the cursor is pulled back inside the shortened tab and
                            // event 116 runs.
                            if (qary1_[0].Size() == 0) { // 0:BUKI_TAB
                                apdat_.ExecEvent(115);

                                for (int j = 0; j < list2_.Length; j++) {
                                    if (list2_[j] > 0) apdat_.itemData_[j].new_ = false;
                                }

                                return Pop();
                            }
                            else {
                                select_ = main.AppData.ClampMax(select_, ary.Size() - 1);
                                ScrollUpdate(ary.Size(), 6);
                                apdat_.ExecEvent(116);
                            }
                        }
                    }
                }
                else {
                    // Leaving runs event 115 only if it has not run before, and clears the new
                    // flags before closing.
                    if (apdat_.IsPushSoftLabel(2)) {
                        if (!apdat_.CheckAlreadyEvent(115)) {
                            apdat_.ExecEvent(115, null, null);
                        }

                        for (int i = 0; i < list2_.Length; i++) {
                            if (list2_[i] > 0) apdat_.itemData_[i].new_ = false;
                        }

                        return Pop();
                    }
                    else if (apdat_.IsPushSoftLabel(11)) {
                        // Soft label 11 toggles mode_ between 0 and 1.
                        mode_ = (mode_ + 1) % 2;
                    }
                }
            }
            else if (type_ == 30) {
                // War preparation. Whatever child returns, its marked entries become list1_, and
                // every character's join_ flag is recomputed so that only those ids are set. The
                // preview fighters are then rebuilt.
                bool updatedFormation = false;

                if (dialog_ != null) {
                    java.util.Vector ary = new java.util.Vector();

                    for (int i = 0; i < dialog_.selectList_.Length; i++) {
                        if (dialog_.selectList_[i]) ary.AddElement(new java.lang.JInteger(dialog_.list1_[i]));
                    }

                    list1_ = apdat_.IntegerVectorToIntAry(ary);

                    for (int i = 0; i < apdat_.characters_.Length; i++) {
                        apdat_.characters_[i].join_ = false;
                    }

                    for (int i = 0; i < list1_.Length; i++) {
                        apdat_.characters_[list1_[i]].join_ = true;
                    }

                    updatedFormation = true;
                    dialog_ = null;
                }

                // The cursor cycles over three buttons: members, formation and march.
                if (canvas_.CheckKeyRepeat(Key.LEFT)) {
                    select_ = (select_ - 1 + 3) % 3;
                }
                if (canvas_.CheckKeyRepeat(Key.RIGHT)) {
                    select_ = (select_ + 1 + 3) % 3;
                }

                // Each participant gets a war-mode fighter with its soldier type and bit 2 set in
                // flag_. A pet with flag 8 stands 8 units behind and 3 units back, and the two are
                // linked both ways.
                if (apdat_.viewFighters_ == null || updatedFormation) {
                    apdat_.viewFighters_ = new bririlin.unity.util.FastVector();

                    for (int i = 0; i < list1_.Length; i++) {
                        data.Character chara = apdat_.characters_[list1_[i]];
                        battle.Fighter fighter = new battle.Fighter(0, chara.id_);
                        fighter.warMode_ = true;
                        fighter.soldierType_ = chara.GetSoldierType();
                        fighter.flag_ |= 2;
                        apdat_.viewFighters_.AddElement(fighter);

                        data.Character pet = chara.GetPet();

                        if (pet != null && pet.Check(8)) {
                            battle.Fighter fighterDef = new battle.Fighter(2, pet.id_);
                            fighterDef.x_ = fighter.x_ - 8.0f;
                            fighterDef.z_ = fighter.z_ - 3.0f;
                            fighterDef.partner_ = fighter;
                            fighter.partner_ = fighterDef;
                            fighter.posture_ = 2;
                        }
                    }

                    // Bubble sort by soldier type, ascending, swapping neighbours from the end.
                    // Types [2, 0, 1] become [0, 1, 2].
                    for (int i = 0; i < apdat_.viewFighters_.elementCount - 1; i++) {
                        for (int j = apdat_.viewFighters_.elementCount - 1; j > i; j--) {
                            battle.Fighter fighter1 = (battle.Fighter)apdat_.viewFighters_.elementData[j - 1];
                            battle.Fighter fighter2 = (battle.Fighter)apdat_.viewFighters_.elementData[j];

                            if (fighter1.soldierType_ > fighter2.soldierType_) main.AppData.ArrayChange(apdat_.viewFighters_, j - 1, j);
                        }
                    }
                }

                for (int i = 0; i < apdat_.viewFighters_.elementCount; i++) {
                    battle.Fighter fighter = (battle.Fighter)apdat_.viewFighters_.elementData[i];
                    fighter.Update();
                    fighter.Move();
                }

                if (canvas_.CheckKeyPulse(Key._A)) {
                    // The member button offers every character of type 0 in state 2, and shows a
                    // message if there are none. The picker gets their ids, with current
                    // participants pre-marked through Search, which returns the position or -1.
                    if (select_ == 0) {
                        dialog_ = new SubForm(31);
                        dialog_.lordData_ = lordData_;

                        bool[] checkAvail = new bool[apdat_.characters_.Length];

                        for (int i = 0; i < apdat_.characters_.Length; i++) {
                            data.Character chara = apdat_.characters_[i];

                            if (chara.type_ == 0 && chara.state_ == 2) {
                                checkAvail[i] = true;
                            }
                        }

                        java.util.Vector v = new java.util.Vector();

                        for (int i = 0; i < checkAvail.Length; i++) {
                            if (checkAvail[i]) v.AddElement(new java.lang.JInteger(i));
                        }

                        if (v.Size() == 0) return Push("参加出来る人がいません");

                        dialog_.list1_ = apdat_.IntegerVectorToIntAry(v);
                        dialog_.selectList_ = new bool[v.Size()];

                        for (int j = 0; j < list1_.Length; j++) {
                            int id = list1_[j];
                            id = main.AppData.Search(dialog_.list1_, id);
                            if (id != -1) dialog_.selectList_[id] = true;
                        }

                        // Bubble pass that moves marked entries ahead of unmarked ones, swapping
                        // ids and marks together so they stay paired. Relative order is kept, so
                        // marks [F, T, F, T] become [T, T, F, F].
                        for (int i = 0; i < dialog_.selectList_.Length; i++) {
                            for (int j = dialog_.selectList_.Length - 1; j > i; j--) {
                                if (!dialog_.selectList_[j - 1] && dialog_.selectList_[j]) {
                                    main.AppData.ArrayChange(dialog_.selectList_, j - 1, j);
                                    main.AppData.ArrayChange(dialog_.list1_, j - 1, j);
                                }
                            }
                        }

                        return Push(dialog_);
                    }
                    else if (select_ == 1) {
                        // Formation needs at least one participant. Marching also needs one, plus
                        // the march cost from GetMarchCost, charged with code 1, before popping
                        // with 0, which the parent treats as a start.
                        if (list1_.Length == 0) return Push("参加者がいません");
                        SubForm sub = new SubForm(TYPE_FORMATION);
                        sub.list1_ = list1_;
                        return Push(sub);
                    }
                    else if (select_ == 2) {
                        if (list1_.Length == 0) return Push("最低１人は参加してください");

                        int cont = lordData_.GetMarchCost(list1_);

                        if (!apdat_.CheckMoney(cont)) return Push("お金が足りません");

                        apdat_.SubMoney(cont, 1);
                        return Pop(0);
                    }
                }
                else if (apdat_.IsPushSoftLabel(2)) {
                    return Pop();
                }
            }
            else if (type_ == 32) {
                // Lab. A first-button answer runs the item's lab script, sets its state to 2, and
                // charges labCost_ (code 6). It records the item in save_.ints[25] with progress 0
                // in ints[26], clears new flags, and shows a popup.
                if (dialog_ != null) {
                    if (dialog_.result_ == 0) {
                        data.ItemData item = apdat_.itemData_[list1_[select_]];
                        apdat_.ExecuteScript(item.labScript_, true);
                        item.ChangeState(2);
                        apdat_.SubMoney(item.labCost_, 6);

                        apdat_.save_.ints[25] = item.id_;
                        apdat_.save_.ints[26] = 0;

                        for (int j = 0; j < list2_.Length; j++) {
                            if (list2_[j] > 0) apdat_.itemData_[j].new_ = false;
                        }

                        apdat_.AddPopupMessage(0, LT("『<co=0,0,255><0></co>』の研究開始", item.name_));
                        return Pop();
                    }
                    else {
                        dialog_ = null;
                    }
                }

                // Six visible rows. A on an empty list just clears new flags and closes. Otherwise
                // A asks for confirmation, with the cost and name joined by a tab to fill the <0>
                // and <1> slots.
                ScrollControl(list1_.Length, 6);

                if (canvas_.CheckKeyPulse(Key._A)) {
                    if (list1_.Length == 0) {
                        for (int j = 0; j < list2_.Length; j++) {
                            if (list2_[j] > 0) apdat_.itemData_[j].new_ = false;
                        }

                        return Pop();
                    }
                    else {
                        data.ItemData item = apdat_.itemData_[list1_[select_]];

                        if (!apdat_.CheckMoney(item.labCost_)) {
                            return Push(MakeDialog("お金が足りません"));
                        }
                        else {
                            return Push(LT("<0>支払い<br><1>を研究します", YEN(item.labCost_) + "\t" + item.name_), BUTTONSTR_HAI_IIE);
                        }
                    }
                }
                else if (apdat_.IsPushSoftLabel(2)) {
                    for (int j = 0; j < list2_.Length; j++) {
                        if (list2_[j] > 0) apdat_.itemData_[j].new_ = false;
                    }

                    return Pop();
                }
            }
            else {
                // Types with no branch above are handled there; its result is returned as is,
                // without the SetSoftlabel call below.
                return UpdateVillageWindows();
            }

            // Reached by every branch that did not return early, so soft labels are refreshed
            // before the update reports true.
            SetSoftlabel();
            return true;
        }
    }
}
