/*
 * Runs a shop screen one frame per call. select_shop_item reads triggered input bits (joyTrg),
 * held input bits (joyCnt) and touch areas, and steps a state machine kept in shop_sel_flg: 0 is
 * the item list, 1 to 9 picks a quantity, 10 to 19 asks yes or no, and 20 and above shows a result
 * until a tap or confirm. Per-row counts in shop_buy_num_list and the running total in
 * shop_all_price are indexed by menu_csr, and cancel paths reset them together. On yes, counts go
 * through item_chk, the total is settled according to shop_mode, and some modes rebuild the list
 * from held-item flags. menu_proc is a separate cursor helper, and efe_hen_init resets
 * effect-drawing fields to defaults.
 */
using System;
using UnityEngine;

public partial class talveliaCanvas : MonoBehaviour
{
	/// <summary>
	/// Does nothing while dialogFlg is nonzero. Cancel is handled first, then the page key, then
	/// the active shop_sel_flg step, so only one branch acts per frame.
	/// </summary>
	public void select_shop_item(int mode)
	{
		// Bit 4096 is set on every call, and only the leave-shop path clears it again before
		// releasing image 21.
		cptDrw |= 4096;
		if (dialogFlg == 0)
		{
			// Either cancel bit leaves the shop from the list, or clears the current row in the
			// quantity step; steps 10 and above ignore it.
			if ((joyTrg & 0x200000) != 0 || (joyTrg & 0x800000) != 0)
			{
				if (shop_sel_flg < 10)
				{
					snd_req_sub(17);
					if (shop_sel_flg == 0)
					{
						// The three exit paths differ in which scr_hensu entries they write and in
						// the not_flip_cnt they set. Only the last path also sets shop_sel_wait.
						if (scr_hensu[246] == 3)
						{
							scr_hensu[269] = 0;
							scr_hensu[246] = 1;
							scr_hensu[247] = 0;
							not_flip_cnt = 1;
						}
						else if (shop_mode == 2 || shop_mode == 3 || shop_mode == 4 || shop_mode == 5)
						{
							scr_hensu[3] = 30;
							scr_hensu[0] = 1;
							not_flip_cnt = 3;
						}
						else
						{
							scr_hensu[3] = 25;
							scr_hensu[0] = 1;
							not_flip_cnt = 3;
							shop_sel_wait = 3;
						}
						map_rewrite_flg = 1;
						cptDrw &= -4097;
						image_delete(21);
						GC.Collect();
						sleep(-1);
					}
					else
					{
						// Only the row under menu_csr is cleared, because the quantity step edits
						// no other row.
						shop_buy_num_list[menu_csr] = 0;
						shop_all_price = 0;
						shop_sel_flg = 0;
					}
				}
			}
			else if ((joyTrg & 0x400000) != 0)
			{
				// In modes 0 and 1 this key switches to the other mode's menu through
				// scr_hensu[269] and shop_menu_make. In modes 2 and 4 it pages forward, but only
				// when another full page exists.
				if (shop_sel_flg == 0)
				{
					if (shop_mode == 0 || shop_mode == 1)
					{
						snd_req_sub(17);
						if (shop_mode == 0)
						{
							scr_hensu[269] = 2;
						}
						else if (shop_mode == 1)
						{
							scr_hensu[269] = 1;
						}
						shop_menu_make(scr_hensu[269], makParDat[0]);
					}
					else if ((shop_mode == 2 || shop_mode == 4) && menu_idx_start + 5 < mnuMax)
					{
						snd_req_sub(17);
						// The new page is clamped so that it stays full. With mnuMax 12 and a
						// start of 5, the start becomes 10, then 10+5>=12 sets it to 7, and the
						// cursor moves to 7.
						menu_idx_start += 5;
						if (menu_idx_start + 5 >= mnuMax)
						{
							menu_idx_start = mnuMax - 5;
						}
						menu_csr = menu_idx_start;
					}
				}
			}
			else if (shop_sel_flg != 0)
			{
				if (shop_sel_flg < 10)
				{
					// For buying, the limit is 99 minus what is already held, so a stack never
					// goes above 99. For selling, the limit is the number held, and ids 50..189
					// are read with flg 1, which leaves out worn gear.
					int buy_limit = 99;
					if (shop_mode == 0 || shop_mode == 2 || shop_mode == 4)
					{
						// Example: holding 95 of the item leaves a buy_limit of 4.
						buy_limit -= get_have_item_num(shop_item_list[menu_csr], 0);
					}
					else
					{
						buy_limit = ((shop_item_list[menu_csr] < 50 || shop_item_list[menu_csr] >= 190) ? get_have_item_num(shop_item_list[menu_csr], 0) : get_have_item_num(shop_item_list[menu_csr], 1));
					}
					// The counter grows on frames where only the is_double: false check matches,
					// and it resets when no button area matches. Once it passes 5, a held finger
					// repeats the button on every frame.
					if (KeyPad.KeyPad.CheckTouchArea(SCREEN_OFS_X + 178, 248, 98, 60) || (KeyPad.KeyPad.CheckTouchArea(SCREEN_OFS_X + 178, 248, 98, 60, -1, is_double: false) && shop_item_sub_cnt > 5))
					{
						snd_req_sub(16);
						// Below 10, the row drops to 0 and exactly its cost is removed, so the
						// total stays equal to count times price.
						if (shop_buy_num_list[menu_csr] >= 10)
						{
							shop_buy_num_list[menu_csr] -= 10;
							shop_all_price -= shop_price_list[menu_csr] * 10;
						}
						else
						{
							shop_all_price -= shop_price_list[menu_csr] * shop_buy_num_list[menu_csr];
							shop_buy_num_list[menu_csr] = 0;
						}
					}
					else if (KeyPad.KeyPad.CheckTouchArea(SCREEN_OFS_X + 178, 248, 98, 60, -1, is_double: false))
					{
						shop_item_sub_cnt++;
					}
					else if (KeyPad.KeyPad.CheckTouchArea(SCREEN_OFS_X + 178 + 135, 248, 98, 60) || (joyCnt & 0x10010) != 0 || (KeyPad.KeyPad.CheckTouchArea(SCREEN_OFS_X + 178 + 135, 248, 98, 60, -1, is_double: false) && shop_item_sub_cnt > 5))
					{
						snd_req_sub(16);
						// Besides the touch area, the held bits 0x10010 also step down by one.
						if (shop_buy_num_list[menu_csr] >= 1)
						{
							shop_buy_num_list[menu_csr]--;
							shop_all_price -= shop_price_list[menu_csr];
						}
					}
					else if (KeyPad.KeyPad.CheckTouchArea(SCREEN_OFS_X + 178 + 135, 248, 98, 60, -1, is_double: false))
					{
						shop_item_sub_cnt++;
					}
					else
					{
						shop_item_sub_cnt = 0;
					}
					if (KeyPad.KeyPad.CheckTouchArea(SCREEN_OFS_X + 551, 248, 98, 60) || (joyCnt & 0x40040) != 0 || (KeyPad.KeyPad.CheckTouchArea(SCREEN_OFS_X + 551, 248, 98, 60, -1, is_double: false) && shop_item_add_cnt > 5))
					{
						snd_req_sub(16);
						// A +1 needs a non-negative price, since -1 marks a row that can't be
						// bought. In modes 0 and 3 the sint at scr_hensu index 242 must cover the
						// new total, and in modes 2 and 4 scr_hensu[224] must. The count must also
						// stay below buy_limit.
						if (shop_price_list[menu_csr] >= 0 && ((shop_mode != 0 && shop_mode != 3) || sint_cmp(scr_hensu, 242, shop_all_price + shop_price_list[menu_csr]) >= 0) && ((shop_mode != 2 && shop_mode != 4) || scr_hensu[224] >= shop_all_price + shop_price_list[menu_csr]) && shop_buy_num_list[menu_csr] <= buy_limit - 1)
						{
							shop_buy_num_list[menu_csr]++;
							shop_all_price += shop_price_list[menu_csr];
						}
					}
					else if (KeyPad.KeyPad.CheckTouchArea(SCREEN_OFS_X + 551, 248, 98, 60, -1, is_double: false))
					{
						shop_item_add_cnt++;
					}
					else if (KeyPad.KeyPad.CheckTouchArea(SCREEN_OFS_X + 551 + 135, 248, 98, 60) || (KeyPad.KeyPad.CheckTouchArea(SCREEN_OFS_X + 551 + 135, 248, 98, 60, -1, is_double: false) && shop_item_add_cnt > 5))
					{
						snd_req_sub(16);
						if (shop_price_list[menu_csr] >= 0 && ((shop_mode != 0 && shop_mode != 3) || sint_cmp(scr_hensu, 242, shop_all_price + shop_price_list[menu_csr] * 10) >= 0) && ((shop_mode != 2 && shop_mode != 4) || scr_hensu[224] >= shop_all_price + shop_price_list[menu_csr] * 10) && shop_buy_num_list[menu_csr] < buy_limit)
						{
							int add_num = 10;
							// Ten is trimmed to the room left. With buy_limit 7 and a count of 2,
							// add_num becomes 5.
							if (shop_buy_num_list[menu_csr] + add_num > buy_limit)
							{
								add_num = buy_limit - shop_buy_num_list[menu_csr];
							}
							shop_buy_num_list[menu_csr] += (byte)add_num;
							shop_all_price += shop_price_list[menu_csr] * add_num;
						}
					}
					else if (KeyPad.KeyPad.CheckTouchArea(SCREEN_OFS_X + 551 + 135, 248, 98, 60, -1, is_double: false))
					{
						shop_item_add_cnt++;
					}
					else
					{
						shop_item_add_cnt = 0;
					}
					touch_sel = -1;
					// A selAsk of 0 proceeds and any other value cancels. A tap on a different
					// option only moves the highlight, and a second tap or confirm acts.
					touch_sel = Touch(2, 1, SCREEN_OFS_X + 294, 360, 372, 60, 0, 91, 0, 0);
					if (touch_sel != -1 || (joyTrg & 0x100020) != 0)
					{
						if (touch_sel != -1 && selAsk != touch_sel)
						{
							snd_req_sub(16);
							selAsk = touch_sel;
						}
						else if (selAsk == 0)
						{
							selMnu = 1;
							snd_req_sub(17);
							// The step advances only with a positive total and a non-empty list.
							// Modes 0, 1 and 2 go to 11, 12 and 14, and any other mode keeps the
							// current step.
							if (shop_all_price > 0 && mnuMax > 0)
							{
								shop_sel_flg = ((shop_mode == 0) ? ((byte)11) : ((shop_mode == 1) ? ((byte)12) : ((shop_mode != 2) ? shop_sel_flg : ((byte)14))));
							}
						}
						else
						{
							snd_req_sub(17);
							shop_sel_flg = 0;
							shop_buy_num_list[menu_csr] = 0;
							shop_all_price = 0;
						}
					}
					else if ((joyTrg & 0x20004) != 0 || (joyTrg & 0x80100) != 0)
					{
						// Left and right bits toggle selAsk between 0 and 1.
						selAsk = (selAsk + 1) % 2;
						snd_req_sub(16);
					}
				}
				else if (shop_sel_flg < 20)
				{
					touch_sel = -1;
					touch_sel = TouchYesNo();
					if (touch_sel != -1 || (joyTrg & 0x100020) != 0)
					{
						if (touch_sel != -1 && selMnu != touch_sel)
						{
							snd_req_sub(16);
							selMnu = touch_sel;
						}
						else
						{
							// A selMnu of 0 is yes. Any other value cancels, clearing the row and
							// the total just as cancel does.
							if (selMnu != 0)
							{
								snd_req_sub(17);
								shop_sel_flg = 0;
								shop_buy_num_list[menu_csr] = 0;
								shop_all_price = 0;
								return;
							}
							snd_req_sub(17);
							shop_sel_flg = 0;
							sftKeyChg = 0;
							// Modes 0 and 2 negate the total so that the additions below deduct
							// it. A total of 300 becomes -300.
							if (shop_mode == 0 || shop_mode == 2)
							{
								shop_all_price *= -1;
							}
							for (int i = 0; i < mnuMax; i++)
							{
								if (shop_buy_num_list[i] <= 0)
								{
									continue;
								}
								if (shop_mode == 0 || shop_mode == 2 || shop_mode == 4)
								{
									// item_chk_cnt must be set before each item_chk call. Buy
									// modes pass 1 and sell modes pass 0.
									item_chk_cnt = shop_buy_num_list[i];
									item_chk(shop_item_list[i], 1);
								}
								else if (shop_mode == 1 || shop_mode == 3 || shop_mode == 5)
								{
									item_chk_cnt = shop_buy_num_list[i];
									item_chk(shop_item_list[i], 0);
								}
								shop_buy_num_list[i] = 0;
							}
							// Modes 0 and 1 settle through hen_gold_add. Modes 2 and 4 adjust
							// scr_hensu[224] instead, and modes 3 and 5 settle nothing here.
							if (shop_mode != 2 && shop_mode != 3 && shop_mode != 4 && shop_mode != 5)
							{
								hen_gold_add(shop_all_price);
							}
							else if (shop_mode == 2 || shop_mode == 4)
							{
								// The sum is cast to short and floored at 0. A negative total,
								// meaning spending, is also added as a positive amount to the sint
								// at index 644, capped at 999999999.
								scr_hensu[224] += (short)shop_all_price;
								if (scr_hensu[224] < 0)
								{
									scr_hensu[224] = 0;
								}
								if (shop_all_price < 0)
								{
									sint_add(ref scr_hensu, 644, shop_all_price * -1);
									if (sint_get(scr_hensu, 644) > 999999999)
									{
										sint_set(ref scr_hensu, 644, 999999999);
									}
								}
							}
							shop_all_price = 0;
							// Modes 0, 2 and 4 go straight to a result step numbered 20 plus the
							// mode, keeping their list unchanged.
							if (shop_mode == 0)
							{
								shop_sel_flg = 20;
								return;
							}
							if (shop_mode == 1)
							{
								// Mode 1 rebuilds its sell list after a sale. Ids 0 to 189 use
								// scr_flg[560+i], and later ids use scr_flg[500+j]. Rows whose
								// table price is -1 are skipped, and a price of 75 sells for 75/2
								// = 37.
								have_item_list_reset();
								mnuMax = 0;
								for (int i = 0; i < 190; i++)
								{
									if (scr_flg[560 + i] != 0 && item_price_tbl[i] != -1)
									{
										menu_one_page_data[mnuMax] = item_nam_tbl[i];
										shop_item_list[mnuMax] = (short)i;
										if (item_price_tbl[i] >= 0)
										{
											shop_price_list[mnuMax] = item_price_tbl[i] / 2;
										}
										else
										{
											shop_price_list[mnuMax] = -1;
										}
										shop_buy_num_list[mnuMax] = 0;
										mnuMax++;
									}
								}
								for (int j = 0; j < item_nam_tbl.Length - 190; j++)
								{
									if (scr_flg[500 + j] != 0 && item_price_tbl[j + 190] != -1)
									{
										shop_item_list[mnuMax] = (short)(j + 190);
										menu_one_page_data[mnuMax] = item_nam_tbl[shop_item_list[mnuMax]];
										if (item_price_tbl[shop_item_list[mnuMax]] >= 0)
										{
											shop_price_list[mnuMax] = item_price_tbl[shop_item_list[mnuMax]] / 2;
										}
										else
										{
											shop_price_list[mnuMax] = -1;
										}
										shop_buy_num_list[mnuMax] = 0;
										mnuMax++;
									}
								}
								// The scroll is re-clamped to the shorter list. With mnuMax 7, a
								// start of 4 and a cursor of 6, the cursor drops by 4+5-7=2 to 4
								// and the start becomes 2. The loop then guards any cursor still
								// past the end.
								if (mnuMax < 5)
								{
									menu_idx_start = 0;
								}
								else if (menu_idx_start + 5 >= mnuMax)
								{
									menu_csr -= menu_idx_start + 5 - mnuMax;
									menu_idx_start = mnuMax - 5;
								}
								while (mnuMax > 0 && menu_csr >= mnuMax)
								{
									menu_csr--;
								}
								shop_sel_flg = 21;
								return;
							}
							if (shop_mode == 2)
							{
								shop_sel_flg = 22;
								return;
							}
							if (shop_mode == 3)
							{
								have_item_list_reset();
								mnuMax = 0;
								// Mode 3 lists held ids 137 to 189 with a price of -1, which
								// blocks the +1 and +10 buttons for every row.
								for (int i = 137; i < 190; i++)
								{
									if (scr_flg[560 + i] != 0)
									{
										menu_one_page_data[mnuMax] = item_nam_tbl[i];
										shop_item_list[mnuMax] = (short)i;
										shop_price_list[mnuMax] = -1;
										shop_buy_num_list[mnuMax] = 0;
										mnuMax++;
									}
								}
								if (mnuMax < 5)
								{
									menu_idx_start = 0;
								}
								else if (menu_idx_start + 5 >= mnuMax)
								{
									menu_csr -= menu_idx_start + 5 - mnuMax;
									menu_idx_start = mnuMax - 5;
								}
								while (mnuMax > 0 && menu_csr >= mnuMax)
								{
									menu_csr--;
								}
								shop_sel_flg = 23;
								return;
							}
							if (shop_mode == 4)
							{
								shop_sel_flg = 24;
								return;
							}
							if (shop_mode != 5)
							{
								return;
							}
							// Mode 5 leaves the list empty, so mnuMax is 0, the start resets, and
							// the cursor loop never runs.
							have_item_list_reset();
							mnuMax = 0;
							if (mnuMax < 5)
							{
								menu_idx_start = 0;
							}
							else if (menu_idx_start + 5 >= mnuMax)
							{
								menu_csr -= menu_idx_start + 5 - mnuMax;
								menu_idx_start = mnuMax - 5;
							}
							while (mnuMax > 0 && menu_csr >= mnuMax)
							{
								menu_csr--;
							}
							shop_sel_flg = 25;
						}
					}
					else if ((joyTrg & 0x20004) != 0 || (joyTrg & 0x80100) != 0)
					{
						selMnu = (selMnu + 1) % 2;
						snd_req_sub(16);
					}
				}
				else if (TouchScreen() != -1 || (joyTrg & 0x100020) != 0)
				{
					// Any tap or the confirm bits close the result step and return to the list.
					sftKeyChg = 3;
					snd_req_sub(17);
					shop_sel_flg = 0;
				}
			}
			else
			{
				if (mnuMax > 0)
				{
					touch_sel = -1;
					// The first tap on a row moves the cursor, and a second tap or confirm opens
					// the quantity step with selAsk preset to 1. Modes 0, 1 and 2 map to steps 1,
					// 2 and 4.
					touch_sel = Touch(8, 2, SCREEN_OFS_X + 106, 144, 368, 60, 380, 81, menu_idx_start, mnuMax);
					if (touch_sel != -1 || (joyTrg & 0x100020) != 0)
					{
						if (touch_sel != -1 && menu_csr != touch_sel)
						{
							snd_req_sub(16);
							menu_csr = touch_sel;
						}
						else
						{
							selAsk = 1;
							snd_req_sub(17);
							if (shop_mode == 0)
							{
								shop_sel_flg = 1;
							}
							else if (shop_mode == 1)
							{
								shop_sel_flg = 2;
							}
							else if (shop_mode == 2)
							{
								shop_sel_flg = 4;
							}
							sftKeyChg2 = 0;
						}
					}
					else
					{
						// item_csr_move_sub works on a two-slot array, so both values are copied
						// out and written back.
						int[] csr_data = new int[2] { menu_csr, menu_idx_start };
						item_csr_move_sub(ref csr_data, 8, mnuMax, 2);
						menu_csr = csr_data[0];
						menu_idx_start = csr_data[1];
					}
				}
				// scr_hensu[258] is zeroed on every list frame, whether or not the list has items.
				scr_hensu[258] = 0;
				if (shop_sel_flg == 0)
				{
					if (shop_mode == 0)
					{
						sftKeyChg2 = 32;
					}
					else if (shop_mode == 1)
					{
						sftKeyChg2 = 30;
					}
				}
				// Runs after the cursor step with the same page size of 8 and two columns, so
				// scroll-bar input can still shift menu_idx_start afterwards.
				sbar_key_chk(ref menu_idx_start, 2, 8, mnuMax, anim_sw: true, 80);
			}
		}
	}

	/// <summary>
	/// Fills the box only when bcol is not -1. With input enabled and a non-empty list, the confirm
	/// bits return menu_csr. Otherwise the cursor moves through item_csr_move_sub, with
	/// item_csr_mode 0 when retu is 0 or 1 and 1 otherwise, and the method returns -1.
	/// </summary>
	public int menu_proc(string[] tbl, int dsp_max, int max, int x, int y, int sizex, int sizey, int bcol, int scol, int ncol, int height, int flg, int retu = 2)
	{
		int result = -1;
		if (bcol != -1)
		{
			setColor(bcol);
			fillRect(x, y, sizex, sizey);
		}
		if (dialogFlg == 0 && max > 0)
		{
			if ((joyTrg & 0x100020) != 0)
			{
				snd_req_sub(17);
				return menu_csr;
			}
			int[] csr_data = new int[2] { menu_csr, menu_idx_start };
			item_csr_mode = (byte)((retu == 1 || retu == 0) ? 0 : 1);
			item_csr_move_sub(ref csr_data, dsp_max, max, retu);
			menu_csr = csr_data[0];
			menu_idx_start = csr_data[1];
		}
		return result;
	}

	/// <summary>
	/// Resets effect-drawing fields to neutral values: scale 100, -1 for the buffer and the kept
	/// image, pmx and pmy 1, and the rest zero or false.
	/// </summary>
	private void efe_hen_init(int bmp_st, int cut_st)
	{
		pmx = 1;
		pmy = 1;
		ply_rol_len = 0;
		ply_mov_len = 0;
		ply_rol_bun = 0;
		mov_samx = 0;
		mov_samy = 0;
		wait_ofs = 0;
		non_draw_flg = false;
		now_buff_no = -1;
		tenmetu_draw_flg = 0;
		oku_flg = 0;
		now_sstd = 0;
		img_alpha_level = 0;
		img_hanten_mode = 0;
		img_kaiten_ang = 0;
		img_scale_level = 100;
		keep_efe_idx = 0;
		keep_img_no = -1;
		roll_bun_data_flg = false;
	}
}
