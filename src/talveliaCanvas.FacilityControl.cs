/*
 * Handles the per-frame input of several facility screens and provides one battle damage adjuster.
 * The damage routine takes a base value and runs it through a fixed chain of buff, status, side,
 * equipment and random-roll modifiers read from the shared battle arrays, then returns the result.
 * The screen handlers read joyTrg/joyCnt bit masks and Touch results each frame and move through
 * states held in selSys, selItm, selAsk and selGrp. They hand results back through scr_hensu, and
 * most leave a screen by setting scr_hensu[246] to 1, scr_hensu[247] to 0 and not_flip_cnt. Small
 * helpers turn scr_hensu[721] plus a cup and class into flat table indices for the arena screen.
 */
using System;
using UnityEngine;
using KeyPad;
public partial class talveliaCanvas : MonoBehaviour//ゲーム画面
{
    /// <summary>
    /// Mode 0 uses the str/def arrays and mode 1 the mnd/mdef arrays; any other mode skips both
    /// blocks but still runs every later step. Each step truncates, so order matters: dam 7 halved
    /// then raised by half gives 3+1=4, but raised first gives 10 and then 5.
    /// </summary>
    private int add_para_hosei_dam_get(int use_idx, int target_idx, int dam, int mode)//ダメージ調整用
    {
        int k;
        bool buttle_fri = false;

        // The cap applies only to the incoming value; the multipliers below can still push the
        // result past 9999999.
        if ((crack_flg != 0) && (dam > 9999999))
        {
            dam = 9999999;
        }

        // buttle_fri is true only for btl_com_dat 2 or 9, and each read of
        // skill_data_tbl[skillIdxSta] below happens only while it is true.
        if ((btl_com_dat == 2) || (btl_com_dat == 9))
        {
            buttle_fri = true;
        }
        //物理威力式
        if (mode == 0)
        {
            // A positive attack sum counts the first term twice, a negative one counts both terms
            // once. With dam 200, str 10 and str2 5 this gives 200*25/100=50, so 250; with str -10
            // it gives -20, so 180.
            if ((btl_chr_add_str[use_idx] + btl_chr_add_str2[use_idx]) != 0)
            {
                if ((btl_chr_add_str[use_idx] + btl_chr_add_str2[use_idx]) > 0)
                {
                    dam += ((dam * ((btl_chr_add_str[use_idx] << 1) + btl_chr_add_str2[use_idx])) / 100);
                }
                else
                {
                    dam += ((dam * (btl_chr_add_str[use_idx] + btl_chr_add_str2[use_idx])) / 100);
                }
            }
            // The defense cut is skipped only when buttle_fri is set, column 8 of the skill row is
            // 173 and the target's defense sum is not negative.
            if ((!buttle_fri) || 	//通常
                (buttle_fri && ((skill_data_tbl[skillIdxSta][8] != 173)) || 	//絆必殺⇒貫通判定
                 (btl_chr_add_def[target_idx] + btl_chr_add_def2[target_idx]) < 0))	//貫通文字る
            {
                if ((btl_chr_add_def[target_idx] + btl_chr_add_def2[target_idx]) != 0)
                {
                    // Both defense terms count once: a sum of 20 on 250 removes 50, and a negative
                    // sum raises damage instead.
                    dam -= ((dam * (btl_chr_add_def[target_idx] + btl_chr_add_def2[target_idx])) / 100);
                }
            }

            //コーティングアイテム状態
            if ((coating_type == 0) && (use_idx >= btl_ply_max))		// 暗殺ナイフ(cpu)　攻撃力１．５倍
            {
                // Indices from btl_ply_max up are the CPU side. Coating 0 adds half when the
                // attacker is on that side, and coating 1 halves the hit when the target is on
                // that side.
                dam += dam >> 1;
            }
            else if ((coating_type == 1) && (target_idx >= btl_ply_max))	// スタンアウト(cpu)　被ダメージ半分
            {
                dam >>= 1;
            }

        }
        else if (mode == 1)  // MAGIC
        {
            // Mirrors the physical buff: a positive mnd sum doubles its first term.
            if ((btl_chr_add_mnd[use_idx] + btl_chr_add_mnd2[use_idx]) != 0)
            {
                if ((btl_chr_add_mnd[use_idx] + btl_chr_add_mnd2[use_idx]) > 0)
                {
                    dam += ((dam * ((btl_chr_add_mnd[use_idx] << 1) + btl_chr_add_mnd2[use_idx])) / 100);
                }
                else
                {
                    dam += ((dam * (btl_chr_add_mnd[use_idx] + btl_chr_add_mnd2[use_idx])) / 100);
                }
            }
            if ((btl_chr_add_mdef[target_idx] + btl_chr_add_mdef2[target_idx]) != 0)
            {
                // For magic defense the doubling applies to a negative sum, which raises damage.
                // With dam 100, mdef -10 gives 100-(-20)=120, while mdef 10 gives 90.
                if ((btl_chr_add_mdef[target_idx] + btl_chr_add_mdef2[target_idx]) < 0)
                {
                    dam -= ((dam * ((btl_chr_add_mdef[target_idx] << 1) + btl_chr_add_mdef2[target_idx])) / 100);
                }
                else
                {
                    dam -= ((dam * (btl_chr_add_mdef[target_idx] + btl_chr_add_mdef2[target_idx])) / 100);
                }
            }

            //コーティングアイテム状態
            if ((coating_type == 3) && (target_idx >= btl_ply_max))		// プロテクト(cpu)　被ダメージ半分
            {
                // Coating 3 halves only magic damage to CPU-side targets; mode 0 never checks it.
                dam >>= 1;
            }
        }

        //被っダメージ１／２
        if (((btl_chr_flg2[target_idx] & 0x00000400) != 0) &&
            ((btl_chr_flg2[target_idx] & 0x80000000) == 0))
        {
            // Subtracting dam>>1 keeps the odd unit (7 becomes 4). Bit 0x400 has no effect while
            // bit 0x80000000 is also set.
            dam -= (dam >> 1);
        }

        // Target bit 0x4 picks which skill code scales by the percentage in column 11: 123 when
        // set, 178 when clear, matched in column 8 or 9. With column 11 at 150, 200 becomes 300.
        if ((btl_chr_flg2[target_idx] & 0x00000004) != 0)
        {
            if ((buttle_fri && (skill_data_tbl[skillIdxSta][8] == 123)) ||
                (buttle_fri && (skill_data_tbl[skillIdxSta][9] == 123)))
            {
                dam = ((dam * skill_data_tbl[skillIdxSta][11]) / 100);
            }
        }
        else
        {
            if ((buttle_fri && (skill_data_tbl[skillIdxSta][8] == 178)) ||
                (buttle_fri && (skill_data_tbl[skillIdxSta][9] == 178)))
            {
                dam = ((dam * skill_data_tbl[skillIdxSta][11]) / 100);
            }
        }

        //攻撃力アップ
        if ((btl_chr_stat[use_idx] & 0x0100) != 0)//攻撃
        {
            // The else means a user with both 0x0100 and 0x0800 gets only the +50%; 0x0800 alone
            // removes a quarter.
            dam += (dam >> 1);
        }
        else if ((btl_chr_stat[use_idx] & 0x0800) != 0)//構え
        {
            dam -= (dam >> 2);
        }

        //防御アップ
        if ((btl_chr_stat[target_idx] & 0x0100) != 0)//攻撃
        {
            // The same 0x0100 bit on the target also makes it take half again more damage.
            dam += (dam >> 1);
        }

        //攻撃と防御が違うテリトリの時はダメージＵＰ
        if (((target_idx < btl_ply_max) && (use_idx >= btl_ply_max)) ||	//相手はプレイヤー
            ((target_idx >= btl_ply_max) && (use_idx < btl_ply_max)))		//相手は敵
        {
            // Doubling needs attacker and target on opposite sides of btl_ply_max and a nonzero
            // btl_chr_vector on the target. Same-side hits are never doubled here.
            if (btl_chr_vector[target_idx] != 0)
            {
                dam <<= 1;
            }
        }

        //逃げ腰はダメージ半分
        if ((buttle_fri) && (((btl_chr_flg2[target_idx] & 0x00002000) != 0)))
        {
            dam >>= 1;
        }

        //逃げ・居直りフラグダメージ半分
        if (nakama_kougeki_flg)
        {
            // nakama_kougeki_flg halves every hit while set, whatever the side or command.
            dam >>= 1;
        }

        //逃げ・計略防御フラグ
        if ((buttle_fri) && (skill_data_tbl[skillIdxSta][9] == 159) && (!btl_esc_flg))
        {
            // Skill code 159 in column 9 halves only while btl_esc_flg is false.
            dam >>= 1;
        }

        //ローテーション中半分
        if ((btl_chr_stat[use_idx] & 0x8000) != 0)
        {
            // User bit 0x8000 halves, and armor 359 on the user then multiplies by 8, so the net
            // is about ×4 after truncation: 7 becomes 3, then 24.
            dam >>= 1;
            if (chr_amr_chk(use_idx, 359) != 0)
            {
                dam *= 8;
            }	//エンドオブバリア足し算
        }
        // Target bit 0x8000 doubles, independent of the user's halving above.
        if ((btl_chr_stat[target_idx] & 0x8000) != 0)
        {
            dam <<= 1;
        }

        //捨て身
        if ((buttle_fri) && (skill_data_tbl[skillIdxSta][8] == 188) &&
            ((int)btl_chr_pos[target_idx] != 0))
        {
            // Skill code 188 in column 8 halves only against a target whose btl_chr_pos is
            // nonzero.
            dam >>= 1;
        }

        //インクリミネイト
        if ((chr_wep_chk(use_idx, 359) != 0) && (btl_com_dat == 1))
        {
            // With command 1, weapon 359 is ×4 here and then also goes through the separate random
            // ×4 or ÷4 roll further down.
            dam *= 4;
        }

        //DNAスラッシャー
        if ((chr_wep_chk(use_idx, 61) != 0) || (chr_wep_chk(target_idx, 61) != 0))
        {
            // Weapon 61 on either attacker or target gives +30%; when both hold it, this step
            // still applies only once.
            dam = (((dam * 130)) / 100);
        }

        //デスアサルター
        if (chr_wep_chk(use_idx, 73) != 0)
        {
            // Weapon 73 depends on the parity of the user's current HP: even HP gives +20%, odd HP
            // halves, so 200 at HP 101 becomes 100.
            if ((btl_chr_hp[use_idx] % 2) == 0)
            {
                dam = (((dam * 120)) / 100);
            }
            else
            {
                dam = (((dam * 50)) / 100);
            }
        }

        //スティールスティレット
        if (chr_wep_chk(use_idx, 74) != 0)
        {
            dam = (((dam * 130)) / 100);
        }

        //エカテリーナ
        if ((chr_wep_chk(use_idx, 78) != 0) && (btl_com_dat == 1) && ((srnd() % 100) < 25))
        {
            // Weapon 78 with command 1 multiplies by 10 when srnd() % 100 is below 25.
            dam *= 10;
        }

        //武器防具オリジナル(オつよいの巻物)
        if ((chr_wep_chk(use_idx, 91) != 0) && (btl_com_dat == 1))
        {
            // Weapon 91 with command 1 always changes dam: ×4 on a roll below 30, otherwise ÷4.
            if ((srnd() % 100) < 30)
            {
                dam *= 4;
            }
            else
            {
                dam /= 4;
            }
        }

        //アメシストグレイヴ
        if ((chr_wep_chk(use_idx, 106) != 0) && (btl_com_dat == 1) && ((srnd() % 100) < 33))
        {
            // Weapon 106 with command 1 triples on a roll below 33.
            dam *= 3;
        }



        //防具オリジナル(リボン)
        if ((chr_amr_chk(use_idx, 127) != 0) && (buttle_fri))
        {
            // Armor 127 adds 30% only for the skill commands that set buttle_fri.
            dam = (((dam * 130)) / 100);
        }

        //ダメージＵＰスキルと追い打ち、背水の陣
        k = ace_soubi_chk(use_idx, 163) + ace_soubi_chk(target_idx, 163);
        // k adds up the 163 checks of both sides, and dam grows by k times itself, so k=2 turns
        // 100 into 300.
        if (k > 0)
        {
            dam += (dam * k);
        }

        k = ace_soubi_chk(use_idx, 164) + ace_soubi_chk(target_idx, 164);
        if (k > 0)
        {
            // The k>0 guard keeps dam unchanged otherwise; k=1 halves and k=2 divides by 3.
            dam /= k + 1;
        }

        //ダメージ３倍(リベリオントレーサー)
        if (ace_soubi_chk(use_idx, 185) != 0)
        {
            // Ace item 185 on the user triples the hit.
            dam *= 3;
        }

        //ハーヴェイズ
        if (ace_soubi_chk(use_idx, 359) != 0)
        {
            // Several steps below test id 359 through different checks, so one item can fire many
            // of them. Ace 359 alone on the user takes 1000 to 1100, then 1320, then 1716, and the
            // final ÷10 step leaves 171.
            dam += (dam / 10);
        }

        //エンドオブバリア、煉獄
        if ((chr_amr_chk(use_idx, 359) != 0) || (ace_soubi_chk(use_idx, 359) != 0))
        {
            // Armor or ace 359 on the user adds a fifth; holding both still adds it once.
            dam += (dam / 5);
        }

        //プライム装備（使用者盤脳）
        if (ace_soubi_chk(use_idx, 359) != 0)
        {
            dam += ((dam * 30) / 100);
        }

        //エンドオブバリア（使用者盤脳）
        if (chr_amr_chk(use_idx, 359) != 0)
        {
            // Armor 359 on the user adds half here and also feeds the 0x8000 step above and the
            // two command 2/9 rolls below.
            dam += (dam >> 1);
        }

        //インクリミネイト（ダメージ上昇）
        if (chr_wep_chk(use_idx, 359) != 0)
        {
            // Weapon 359 rolls again regardless of command: ×4 below 40, otherwise ÷4.
            if ((srnd() % 100) < 40)
            {
                dam *= 4;
            }
            else
            {
                dam /= 4;
            }
        }

        //エンドオブバリア、プライム装備(被ダメ−１０％)
        if ((chr_amr_chk(target_idx, 359) != 0) || (chr_amr_chk(target_idx, 359) != 0))
        {
            // A target with armor 359 gets this 10-point roll and the separate one in the next
            // step. Each success halves dam and posts effect message 359, so both can fire.
            if ((srnd() % 100) < 10)
            {
                dam >>= 1;
                item_kouka_msg_set(359, 0); 		//効果メッセージ
            }
        }

        //エンドオブバリア（被ダメ−１０％）
        if (chr_amr_chk(target_idx, 359) != 0 && ((srnd() % 100) < 10))
        {
            dam >>= 1;
            item_kouka_msg_set(359, 0); 		//効果メッセージ
        }

        //メテオダガー（ダメージに確率３倍・1/6）
        if (chr_amr_chk(use_idx, 359) != 0)
        {
            // For command 2 or 9, armor 359 on the user allows two independent 33-point rolls:
            // this one adds half and posts the message, the next one doubles. With both, 100
            // becomes 150 and then 300.
            if ((btl_com_dat == 9) || (btl_com_dat == 2))
            {
                if ((srnd() % 100) < 33)
                {
                    dam += (dam >> 1);
                    item_kouka_msg_set(359, 0); 		//効果メッセージ
                }
            }
        }

        //アタックＯＮ、ログイン（ダメージ上昇）
        if (chr_amr_chk(use_idx, 359) != 0)
        {
            if ((btl_com_dat == 9) || (btl_com_dat == 2))
            {
                if ((srnd() % 100) < 33)
                {
                    dam += dam;
                }
            }
        }

        //リヴァレントフィア、プライム効果（ダメージ減少-１０％）
        if ((chr_amr_chk(target_idx, 359) != 0) || (ace_soubi_chk(target_idx, 359) != 0))
        {
            // For a target holding ace 359, these three cuts stack: dam/10, then dam/20 (5%), then
            // dam/30 (about 3.3%). 1000 becomes 900, then 855, then 827.
            dam -= (dam / 10);
        }

        //CCC（ダメージ減少-２０％）
        if (ace_soubi_chk(target_idx, 359) != 0)
        {
            dam -= (dam / 20);
        }

        //フラットブレス（ダメージ減少-３０％）
        if (ace_soubi_chk(target_idx, 359) != 0)
        {
            dam -= (dam / 30);
        }

        //プライム装備（使用者ダメージ１０分の１）
        if (ace_soubi_chk(use_idx, 359) != 0)
        {
            // This last ace 359 step divides by ten after the earlier raises.
            dam /= 10;
        }

        //カメ戦立ち位置と逃げ腰
        if (bcombo_ply_flg)
        {
            // bcombo_ply_flg adds a fifth, so 100 becomes 120.
            dam += (dam / 5);
        }

        //プレイヤー側ダメージ
        if (target_idx < btl_ply_max)
        {
            // Exactly one of these two steps runs for each target. Times 100 then divided by 100
            // returns dam unchanged for values where dam*100 fits in an int.
            dam = ((dam * (100)) / 100);
        }
        //敵側ダメージ
        if (target_idx >= btl_ply_max)
        {
            dam = ((dam * (100)) / 100);
        }
        return (dam);
    }

    /// <summary>
    /// Scans the six btl_emy_no slots and keeps only the first whose number equals no, so a later
    /// duplicate is never found. Mode 0 rejects that slot if its HP at btl_ply_max+slot is zero or
    /// less or flg2 bit 0x00200000 is set. Other modes reject it unless btl_chr_flg bit 0x20 is
    /// set. The result is the slot 0-5 or -1.
    /// </summary>
    private int mon_no_idx_get(int no, int mode)
    {
        int i, dat = -1;
        for (i = 0; i < 6; i++)
        {
            if (btl_emy_no[i] == no)
            {
                dat = i;
                break;
            }
        }

        if (dat != -1)
        {
            if (mode == 0)
            {
                if ((btl_chr_hp[btl_ply_max + dat] <= 0) ||
                    ((btl_chr_flg2[btl_ply_max + dat] & 0x00200000) != 0))
                {
                    dat = -1;
                }
            }
            else
            {
                if ((btl_chr_flg[btl_ply_max + dat] & 0x00000020) == 0)
                {
                    dat = -1;
                }
            }
        }

        return (dat);
    }


    private void item_chk_ctrl()//アイテムチェック画面
    {
        cptDrw |= 0x00020000;
        sftKeyChg = 4;
        // The + binds before &, so the mask holds both bits 20 and 5; the same pattern recurs in
        // the handlers below.
        if ((joyTrg & (1 << 20) + (1 << 5)) != 0)// ○
        {
            // With an empty list, confirm does nothing and plays no sound.
            if (have_item_list_max > 0)
            {
                snd_req_sub(17, 1);
                //SELECT
                scr_hensu[97] = 98;
                for (int i = 0; i < 4; i++)
                {
                    if (scr_item_idx[i] == have_item_list[itemIdx])
                    {
                        scr_hensu[97] = (short)i;
                        break;
                    }
                }

                // These three writes end the screen, the same exit the cancel branch uses.
                scr_hensu[246] = (short)1;
                scr_hensu[247] = (short)0;
                not_flip_cnt = 1;//歩行可＠たたかいでない（ほんとか？
                scr_item_idx_tbl_idx = 0;
            }
        }
        else if (((joyTrg & (1 << 21)) != 0) ||	// ×
                 ((joyTrg & (1 << 23)) != 0))
        {
            snd_req_sub(17, 1);
            //SELECT 
            scr_hensu[97] = STATUS_KCHECK_NOCHECK;
            scr_hensu[246] = (short)1;
            scr_hensu[247] = (short)0;
            not_flip_cnt = 1;//歩行可＠たたかいでない（ほんとか？
        }

        else if ((joyTrg & ((1 << 4) + (1 << 6) + (1 << 16) + (1 << 18))) != 0)	//SELECT
        {
            // The three tabs map to item list groups 0, 1 and 4, indexed by selGrp.
            int[] item_list_grp = { 0, 1, 4 };

            // Bits 4 and 16 step to the previous tab, bits 6 and 18 to the next; stepping forward
            // from tab 2 wraps to 0.
            if ((joyTrg & ((1 << 4) + (1 << 16))) != 0)
            {
                selGrp--;
                // selGrp is an int, so left from the first tab gives -1, which wraps to the last.
                if (selGrp < 0)
                {
                    selGrp = (byte)2;
                }
            }
            else
            {
                selGrp++;
                if (selGrp >= 3)
                {
                    selGrp = (byte)0;
                }
            }

            item_list_make(item_list_grp[selGrp]);
            // The cursor and scroll start are reset because the rebuilt list may be shorter than
            // the old one.
            itemIdx = 0;
            itemIdxSta = 0;
            snd_req_sub(16, 1);
        }
        else
        {
            // Other input moves the cursor and scroll bar over have_item_list_max entries with six
            // rows shown.
            item_csr_ctrl(6, (int)have_item_list_max, 1);
            sbar_key_chk(ref itemIdxSta, (int)2, (int)6, (int)have_item_list_max, true, (int)80);
        }
    }

    /// <summary>
    /// Runs in two levels: selSys 0 is the top menu choosing selGrp, and selSys 1 runs the chosen
    /// group. Group 0 is the point exchange, driven through selItm states 0-6. Groups 1, 2 and
    /// ITM_KAKIN_PHA_PT_REV are yes/no prompts that on Yes switch gamPha to 24 with kakin_jump_flg
    /// 1, 2 or 4.
    /// </summary>
    private void kakin_chk_ctrl()
    {
        int i;

        // bk_bgm is the value saved just before each phase 24 switch below; it is replayed while
        // no bgm is playing.
        if ((bgm_no == -1) && (bk_bgm != -1))
        {
            bgm_req(bk_bgm);
        }

        if (selSys == 0)
        {
            if (((joyTrg & (1 << 21)) != 0) ||	// ×
                ((joyTrg & (1 << 23)) != 0))
            {
                snd_req_sub(17, 1);

                // Cancel at the top clears kakin_jump_flg, rebuilds the menu selection from selMnu
                // and clears bit 0x10 of mnuFlg.
                kakin_jump_flg = 0;

                sel_ctrl_sub_init(2, selMnu, 8, 4, 1);
                sftKeyChg = 3;
                sftKeyChg2 = 44;
                mnuFlg &= ~0x00000010;
            }
            else
            {
                touch_sel = -1;
                // PriritecTeikoku chooses a three-row menu starting at y 208 or a four-row menu
                // starting at y 168.
                if (Java.IApplication.PriritecTeikoku())
                {
                    touch_sel = Touch(3, 1, (SCREEN_OFS_X + 297), 208, 368, 60, 0, 81, 0, 0);
                }
                else
                {
                    touch_sel = Touch(4, 1, (SCREEN_OFS_X + 297), 168, 368, 60, 0, 81, 0, 0);
                }
                if ((touch_sel != -1) || ((joyTrg & (1 << 20) + (1 << 5)) != 0))
                {
                    //タッチ確認か、決定キー押下時には選択中ならバックキー決定
                    if ((touch_sel != -1 && selGrp == touch_sel) || touch_sel == -1)
                    {
                        snd_req_sub(17, 1);
                        sftKeyChg = 3;
                        selSys = 1;
                        selItm = 0;
                        selAsk = 1;

                        // Group 0 fills have_item_list with 0 up to kakin_item_list.Length-1, so
                        // later steps can use itemIdx directly as the row of kakin_item_para.
                        if (selGrp == 0)
                        {
                            itemIdx = 0;
                            itemIdxSta = 0;
                            have_item_list_max = 0;

                            int list_max = kakin_item_list.Length;
                            for (i = 0; i < list_max; ++i)
                            {
                                have_item_list[have_item_list_max++] = (System.Int16)i;
                            }

                            sftKeyChg = 0;
                        }
                    }
                    else
                    {
                        snd_req_sub(16, 1);
                        // Touching a row other than the highlighted one only moves the highlight,
                        // with the move sound; it does not confirm.
                        selGrp = (byte)touch_sel;
                    }
                }
                else if ((joyTrg & ((1 << 2) + (1 << 8) + (1 << 17) + (1 << 19))) != 0)
                {
                    selGrp = (byte)sel_ctrl();
                }
            }
        }
        else if (selSys == 1)
        {
            if (selGrp == 0)
            {
                if (selItm == 0)
                {
                    if (KeyPad.KeyPad.CheckTouchArea((SCREEN_OFS_X + 297), 390, 368, 60, -1) ||
                        (joyTrg & (1 << 20) + (1 << 5)) != 0)
                    {
                        snd_req_sub(17, 1);
                        selItm = 1;
                        selAsk = 0;

                        // On entry, the current points (slot 0 of kakin_hensu) and scr_flg entries
                        // 0-900 are copied. The No branch of selItm 5 restores both from these
                        // copies.
                        keep_dm_point = sint_get(kakin_hensu, 0);
                        for (i = 0; i < 901; i++)
                        {
                            mem_flg[i] = (byte)scr_flg[i];
                        }
                    }
                }
                else if (selItm == 1)		// YES/NO
                {
                    touch_sel = -1;
                    touch_sel = Touch(2, 1, (SCREEN_OFS_X + 297), 307, 368, 60, 0, 92, 0, 0);
                    if ((touch_sel != -1) || ((joyTrg & (1 << 20) + (1 << 5)) != 0))
                    {
                        //タッチ確認か、決定キー押下時には選択中ならバックキー決定
                        if ((touch_sel != -1 && selAsk == touch_sel) || touch_sel == -1)
                        {
                            snd_req_sub(17, 1);
                            // Yes opens the list. No leaves: straight to the top menu if the
                            // points are unchanged since the copy, otherwise to selItm 5 with No
                            // preselected.
                            if (selAsk == 0)
                            {
                                selItm = 2;
                                sftKeyChg = 3;
                            }
                            else
                            {
                                if (keep_dm_point != sint_get(kakin_hensu, 0))
                                {
                                    selItm = 5;
                                    selAsk = 1;
                                }
                                else
                                {
                                    sftKeyChg = 4;
                                    selSys = 0;
                                }
                            }
                        }
                        else
                        {
                            snd_req_sub(16, 1);
                            selAsk = (byte)(touch_sel);
                        }
                    }
                    else if ((joyTrg & ((1 << 2) + (1 << 8) + (1 << 17) + (1 << 19))) != 0)
                    {
                        snd_req_sub(16, 1);

                        // (selAsk+1)&1 flips between 0 and 1.
                        selAsk = (byte)((selAsk + 1) & 1);
                    }
                }
                else if (selItm == 2)		//アイテム一覧
                {
                    touch_sel = -1;
                    // The scroll start and list length are passed so the touched row lines up with
                    // itemIdx.
                    touch_sel = Touch(4, 1, (SCREEN_OFS_X + 185), 168, 592, 60, 0, 81, itemIdxSta, have_item_list_max);
                    if ((touch_sel != -1) || ((joyTrg & (1 << 20) + (1 << 5)) != 0))
                    {
                        //タッチ確認か、決定キー押下時には選択中ならバックキー決定
                        if ((touch_sel != -1 && itemIdx == touch_sel) || touch_sel == -1)
                        {
                            // Confirm moves on only when the held count of item
                            // kakin_item_para[r][2] is below the cap in [4] and the points cover
                            // the cost in [0]. With a cost of 50 and 40 points, confirm stays
                            // silent.
                            if (
                                (get_have_item_num(kakin_item_para[itemIdx][2], 0) < kakin_item_para[itemIdx][4]) // 交換対象の所持数＞個数　ならＯＫ
                                &&
                                (sint_get(kakin_hensu, 0) >= kakin_item_para[itemIdx][0]))					// ポイントＯＫ
                            {
                                snd_req_sub(17, 1);
                                selItm = 3;
                                selAsk = 1;
                            }
                        }
                        else
                        {
                            snd_req_sub(16, 1);
                            itemIdx = (byte)(touch_sel);
                        }
                    }
                    else if ((joyTrg & (1 << 21)) != 0 ||	//×
                             (joyTrg & (1 << 23)) != 0)
                    {
                        snd_req_sub(17, 1);
                        selItm = 1;
                        sftKeyChg = 0;
                    }
                    else
                    {
                        item_csr_ctrl(4, have_item_list_max, 1);
                        sbar_key_chk(ref itemIdxSta, 1, 4, have_item_list_max, true, 81);
                    }
                }
                else if (selItm == 3)//交換確認
                {
                    if (((joyTrg & (1 << 21)) != 0) ||	// ×
                        ((joyTrg & (1 << 23)) != 0))
                    {
                        snd_req_sub(17, 1);
                        selItm = 2;
                    }
                    else
                    {
                        touch_sel = -1;
                        touch_sel = Touch(2, 1, (SCREEN_WIDTH - 160) / 2, 260, 160, 64, 0, 80, 0, 0);
                        if ((touch_sel != -1) || ((joyTrg & (1 << 20) + (1 << 5)) != 0))
                        {
                            //タッチ確認か、決定キー押下時には選択中ならバックキー決定
                            if ((touch_sel != -1 && selAsk == touch_sel) || touch_sel == -1)
                            {
                                snd_req_sub(17, 1);
                                if (selAsk == 0)
                                {
                                    // item_chk_cnt must be set from column 3 before item_chk runs.
                                    // The cost is then taken off by adding its negative: 120
                                    // points with cost 50 leaves 70.
                                    item_chk_cnt = kakin_item_para[itemIdx][3];
                                    item_chk(kakin_item_para[itemIdx][2], 1);
                                    sint_add(ref kakin_hensu, 0, kakin_item_para[itemIdx][0] * (-1));
                                    selItm = 4;
                                    sftKeyChg = 0;
                                }
                                else
                                {
                                    selItm = 2;
                                }
                            }
                            else
                            {
                                snd_req_sub(16, 1);
                                selAsk = (byte)(touch_sel);
                            }
                        }
                        else if ((joyTrg & ((1 << 2) + (1 << 8) + (1 << 17) + (1 << 19))) != 0)
                        {
                            snd_req_sub(16, 1);
                            selAsk = (byte)((selAsk + 1) & 1);
                        }
                    }
                }
                else if (selItm == 4)		//アイテム交換完了
                {
                    // Any touch or confirm goes back to the list for another exchange.
                    if ((TouchScreen() != -1) || ((joyTrg & (1 << 20) + (1 << 5)) != 0))
                    {
                        snd_req_sub(17, 1);
                        selItm = 2;
                        sftKeyChg = 3;
                    }
                }
                else if (selItm == 5 || selItm == 6)
                {
                    if (selItm == 5)
                    {
                        // selItm 5 is reached only when the points changed while on this screen.
                        sftKeyChg = 0;
                        touch_sel = -1;
                        touch_sel = Touch(2, 1, (SCREEN_OFS_X + 297), 307, 368, 60, 0, 92, 0, 0);
                        if ((touch_sel != -1) || ((joyTrg & (1 << 20) + (1 << 5)) != 0))
                        {
                            //タッチ確認か、決定キー押下時には選択中ならバックキー決定
                            if ((touch_sel != -1 && selAsk == touch_sel) || touch_sel == -1)
                            {
                                snd_req_sub(17, 1);
                                if (selAsk == 0)
                                {
                                    // Yes saves the phase and bgm, switches to phase 24 with
                                    // kakin_jump_flg 3, and stores the player's x, y, facing and
                                    // two quest numbers in scr_hensu 500, 501, 609, 286 and 581.
                                    // Each jump branch below stores the same block.
                                    bk_gamPha = gamPha;
                                    bk_bgm = bgm_no;
                                    gamPha = 24;
                                    kakin_jump_flg = 3;
                                    not_flip_cnt = 2;
                                    KeyPad.KeyPad.SetTouchUpWait();		//リセット更新

                                    scr_hensu[500] = gchr_object_x[0];	// 現在のプレイヤー座標（ｘ）
                                    scr_hensu[501] = gchr_object_y[0];	// 現在のプレイヤー座標（ｙ）
                                    scr_hensu[609] = gchr_muki[0];
                                    scr_hensu[286] = get_quest_num(0, 0);	//現在のクエストの場所
                                    scr_hensu[581] = get_quest_num(1, 0);
                                }
                                else
                                {
                                    selItm = 6;
                                    // No puts back the copied points and flags, then rebuilds the
                                    // held-item list so it matches the restored state.
                                    sint_set(ref kakin_hensu, 0, keep_dm_point);

                                    for (i = 0; i < 901; i++)
                                    {
                                        scr_flg[i] = (System.SByte)(mem_flg[i]);
                                    }
                                    have_item_list_reset();

                                }
                            }
                            else
                            {
                                snd_req_sub(16, 1);
                                selAsk = (byte)(touch_sel);
                            }
                        }
                        else if ((joyTrg & ((1 << 2) + (1 << 8) + (1 << 17) + (1 << 19))) != 0)
                        {
                            snd_req_sub(16, 1);
                            selAsk = (byte)((selAsk + 1) & 1);
                        }
                    }
                    else
                    {
                        // selItm 6 waits for any touch or confirm before returning to the top
                        // menu.
                        if ((TouchScreen() != -1) || ((joyTrg & (1 << 20) + (1 << 5)) != 0))
                        {
                            snd_req_sub(17, 1);
                            sftKeyChg = 4;
                            selSys = 0;
                        }
                    }
                }
            }
            else if (selGrp == 1)
            {
                if (((joyTrg & (1 << 21)) != 0) ||	// ×
                    ((joyTrg & (1 << 23)) != 0))
                {
                    snd_req_sub(17, 1);
                    selSys = 0;
                    sftKeyChg = 4;
                }
                else
                {
                    touch_sel = -1;
                    touch_sel = Touch(2, 1, (SCREEN_OFS_X + 297), 307, 368, 60, 0, 92, 0, 0);
                    if ((touch_sel != -1) || ((joyTrg & (1 << 20) + (1 << 5)) != 0))
                    {
                        //タッチ確認か、決定キー押下時には選択中ならバックキー決定
                        if ((touch_sel != -1 && selAsk == touch_sel) || touch_sel == -1)
                        {
                            snd_req_sub(17, 1);
                            if (selAsk == 0)
                            {
                                bk_gamPha = gamPha;
                                bk_bgm = bgm_no;
                                gamPha = 24;
                                // selSys is reset here so this handler starts at its top menu the
                                // next time it runs.
                                kakin_jump_flg = 1;
                                selSys = 0;
                                not_flip_cnt = 2;
                                KeyPad.KeyPad.SetTouchUpWait();		//リセット更新

                                scr_hensu[500] = gchr_object_x[0];	// 現在のプレイヤー座標（ｘ）
                                scr_hensu[501] = gchr_object_y[0];	// 現在のプレイヤー座標（ｙ）
                                scr_hensu[609] = gchr_muki[0];
                                scr_hensu[286] = get_quest_num(0, 0);	//現在のクエストの場所
                                scr_hensu[581] = get_quest_num(1, 0);
                            }
                            else
                            {
                                selSys = 0;
                                sftKeyChg = 4;
                            }
                        }
                        else
                        {
                            snd_req_sub(16, 1);
                            selAsk = (byte)(touch_sel);
                        }
                    }
                    else if ((joyTrg & ((1 << 2) + (1 << 8) + (1 << 17) + (1 << 19))) != 0)
                    {
                        snd_req_sub(16, 1);
                        selAsk = (byte)((selAsk + 1) & 1);
                    }
                }
            }
            else if (selGrp == 2)
            {
                if (((joyTrg & (1 << 21)) != 0) ||	// ×
                    ((joyTrg & (1 << 23)) != 0))
                {
                    snd_req_sub(17, 1);
                    selSys = 0;
                    sftKeyChg = 4;
                }
                else
                {
                    touch_sel = -1;
                    touch_sel = Touch(2, 1, (SCREEN_OFS_X + 297), 307, 368, 60, 0, 92, 0, 0);
                    if ((touch_sel != -1) || ((joyTrg & (1 << 20) + (1 << 5)) != 0))
                    {
                        //タッチ確認か、決定キー押下時には選択中ならバックキー決定
                        if ((touch_sel != -1 && selAsk == touch_sel) || touch_sel == -1)
                        {
                            snd_req_sub(17, 1);
                            if (selAsk == 0)
                            {
                                bk_gamPha = gamPha;
                                bk_bgm = bgm_no;
                                gamPha = 24;
                                kakin_jump_flg = 2;
                                selSys = 0;
                                not_flip_cnt = 2;
                                KeyPad.KeyPad.SetTouchUpWait();		//リセット更新

                                scr_hensu[500] = gchr_object_x[0];	// 現在のプレイヤー座標（ｘ）
                                scr_hensu[501] = gchr_object_y[0];	// 現在のプレイヤー座標（ｙ）
                                scr_hensu[609] = gchr_muki[0];
                                scr_hensu[286] = get_quest_num(0, 0);	//現在のクエストの場所
                                scr_hensu[581] = get_quest_num(1, 0);
                            }
                            else
                            {
                                selSys = 0;
                                sftKeyChg = 4;
                            }
                        }
                        else
                        {
                            snd_req_sub(16, 1);
                            selAsk = (byte)(touch_sel);
                        }
                    }
                    else if ((joyTrg & ((1 << 2) + (1 << 8) + (1 << 17) + (1 << 19))) != 0)
                    {
                        snd_req_sub(16, 1);
                        selAsk = (byte)((selAsk + 1) & 1);
                    }
                }
            }
            else if (selGrp == ITM_KAKIN_PHA_PT_REV)
            {
                if (((joyTrg & (1 << 21)) != 0) ||	// ×
                    ((joyTrg & (1 << 23)) != 0))
                {
                    snd_req_sub(17, 1);
                    selSys = 0;
                    sftKeyChg = 4;
                }
                else
                {
                    touch_sel = -1;
                    touch_sel = Touch(2, 1, (SCREEN_OFS_X + 297), 307, 368, 60, 0, 81, 0, 0);
                    if ((touch_sel != -1) || ((joyTrg & (1 << 20) + (1 << 5)) != 0))
                    {
                        //タッチ確認か、決定キー押下時には選択中ならバックキー決定
                        if ((touch_sel != -1 && selAsk == touch_sel) || touch_sel == -1)
                        {
                            snd_req_sub(17, 1);
                            if (selAsk == 0)
                            {
                                bk_gamPha = gamPha;
                                bk_bgm = bgm_no;
                                gamPha = 24;
                                kakin_jump_flg = 4;
                                selSys = 0;
                                // Besides the jump, this group also resets selGrp and bk_selGrp to
                                // 0.
                                bk_selGrp = selGrp = 0;
                                not_flip_cnt = 2;
                                KeyPad.KeyPad.SetTouchUpWait();		//リセット更新

                                scr_hensu[500] = gchr_object_x[0];	// 現在のプレイヤー座標（ｘ）
                                scr_hensu[501] = gchr_object_y[0];	// 現在のプレイヤー座標（ｙ）
                                scr_hensu[609] = gchr_muki[0];
                                scr_hensu[286] = get_quest_num(0, 0);	//現在のクエストの場所
                                scr_hensu[581] = get_quest_num(1, 0);
                            }
                            else
                            {
                                selSys = 0;
                                sftKeyChg = 4;
                            }
                        }
                        else
                        {
                            snd_req_sub(16, 1);
                            selAsk = (byte)(touch_sel);
                        }
                    }
                    else if ((joyTrg & ((1 << 2) + (1 << 8) + (1 << 17) + (1 << 19))) != 0)
                    {
                        snd_req_sub(16, 1);
                        selAsk = (byte)((selAsk + 1) & 1);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The dojo (message game 7): a row for each party member, then one to leave. Confirm on a
    /// member ends the scene with that member's place in the party in scr_hensu[97]; the last row
    /// or cancel ends it with STATUS_KCHECK_NOCHECK, as the item check does.
    /// </summary>
    private void doujyou_chk_ctrl()
    {
        bool ok = (joyTrg & ((1 << 20) + (1 << 5))) != 0;// ○

        cptDrw |= 0x00800000;
        if (ok || (joyTrg & ((1 << 21) + (1 << 23))) != 0)// ○ ×
        {
            snd_req_sub(17, 1);
            // The ok check keeps cancel on a member row from choosing that member.
            scr_hensu[97] = (short)((ok && selNum < player_max) ? selNum : STATUS_KCHECK_NOCHECK);
            scr_hensu[246] = (short)1;
            scr_hensu[247] = (short)0;
            not_flip_cnt = 1;
        }
        else
        {
            sel_ctrl();
        }
    }

    /// <summary>
    /// Each scr_hensu[721] value covers nine entries, three cups of three classes: 721=1, cup 2,
    /// class 1 gives 9+6+1=16.
    /// </summary>
    private int tougijyou_num_get(int cup, int pla)
    {
        int ret;

        ret = (int)((scr_hensu[721] * 9)
          + (cup * 3)
          + pla);

        return (ret);
    }

    /// <summary>
    /// Lays out twelve entries for each scr_hensu[721] value, four per class: 721=1, pla 2, cnt 3
    /// gives 12+8+3=23.
    /// </summary>
    private int tougijyou_grop_num_get(int pla, int cnt)
    {
        int ret;

        ret = (int)((scr_hensu[721] * 3 * 4)
          + (pla * 4)
          + cnt);

        return (ret);
    }

    /// <summary>
    /// Selects which nine-entry block of scr_hensu holds the counters: 722 while scr_hensu[721] is
    /// zero or less, 731 otherwise.
    /// </summary>
    private int tougijyou_henTWin_get()
    {
        int henTWin = 722;

        if (scr_hensu[721] > (0))
        {
            henTWin = 731;
        }

        return (henTWin);
    }

    /// <summary>
    /// Three stages: selSys 0 picks the cup in selGrp, 1 picks the class in scr_hensu[19], and 2
    /// asks Yes/No and charges the entry fee.
    /// </summary>
    private void tougijyou_ctrl()//闘技場画面
    {
        int num;
        int i;
        int rap;
        int henTWin;

        // num is computed once per frame from the current cup and class, and is used as
        // scr_flg[120+num-1] to tell whether that entry is open.
        num = tougijyou_num_get(selGrp, scr_hensu[19]);

        cptDrw |= 0x00040000;

        if (selSys == 0)
        {
            // Touching a different row moves the highlight; touching the highlighted row acts like
            // the confirm key.
            rap = Touch(3, 3, (SCREEN_OFS_X + 107), 136, 240, 60, 253, 0, 0, 0);
            if (rap != -1)
            {
                if (selGrp != rap)
                {
                    snd_req_sub(16, 1);
                    selGrp = (byte)(rap);
                }
                else if (selGrp == 0 || scr_flg[120 + (num - 1)] != 0)
                {
                    snd_req_sub(17, 1);
                    selSys = 1;
                    sel_ctrl_init(1, 0, 3);
                    sftKeyChg = 3;
                }
            }
            else if ((joyTrg & ((1 << 20) + (1 << 5))) != 0)//○
            {
                if (selGrp == 0 || scr_flg[120 + (num - 1)] != 0)
                {
                    snd_req_sub(17, 1);
                    selSys = 1;
                    sel_ctrl_init(1, 0, 3);
                    sftKeyChg = 3;
                }
            }
            else if ((joyCnt & ((1 << 4) + (1 << 6) + (1 << 16) + (1 << 18))) != 0)//←→
            {
                selGrp = (byte)(sel_ctrl());
            }
            else if (((joyTrg & (1 << 21)) != 0) ||	// ×
                     ((joyTrg & (1 << 23)) != 0))
            {
                snd_req_sub(17, 1);
                //SELECT 
                scr_hensu[18] = STATUS_KCHECK_NOCHECK;
                scr_hensu[246] = (short)1;
                scr_hensu[247] = (short)0;
                not_flip_cnt = 1;//歩行可＠たたかいでない（ほんとか？
            }
        }
        else if (selSys == 1)
        {
            rap = Touch(3, 3, (SCREEN_OFS_X + 107), 506, 240, 60, 253, 0, 0, 0);
            if (rap != -1)
            {
                if (scr_hensu[19] != (System.Int16)rap)
                {
                    snd_req_sub(16, 1);
                    scr_hensu[19] = (System.Int16)rap;
                }
                else if ((selGrp == 0 && scr_hensu[19] == 0) || scr_flg[120 + (num - 1)] != 0)
                {
                    snd_req_sub(17, 1);
                    selSys = 2;
                    selAsk = 1;
                }
            }
            else if ((joyTrg & ((1 << 20) + (1 << 5))) != 0)//○
            {
                if ((selGrp == 0 && scr_hensu[19] == 0) || scr_flg[120 + (num - 1)] != 0)
                {
                    snd_req_sub(17, 1);
                    selSys = 2;
                    selAsk = 1;
                }
            }
            else if ((joyCnt & ((1 << 4) + (1 << 6) + (1 << 16) + (1 << 18))) != 0)//←→
            {
                scr_hensu[19] = (System.Int16)sel_ctrl();
            }
            else if (((joyTrg & (1 << 21)) != 0) ||	// ×
                     ((joyTrg & (1 << 23)) != 0))
            {
                int j;

                // Backing out resets the class to 0 and returns to stage 0. Each of the nine
                // counters in the henTWin block is clamped to 999.
                henTWin = tougijyou_henTWin_get();
                scr_hensu[19] = (System.Int16)0;
                snd_req_sub(17, 1);
                sftKeyChg = 4;
                selSys--;

                for (i = 0, j = 0; i < 9; ++i)
                {
                    if (scr_hensu[henTWin + i] > 999)
                    {
                        scr_hensu[henTWin + i] = 999;
                    }

                    if (scr_hensu[henTWin + i] != 0)
                    {
                        j++;
                    }
                }

                sel_ctrl_init(1, selGrp, 3);
            }
        }
        else
        {
            // TouchYesNo gives the touched row; a second touch on the highlighted row confirms it.
            rap = TouchYesNo(0);
            if ((rap != -1))//ポインタ以外だったらマップタッチ
            {
                if (selAsk != rap)
                {
                    snd_req_sub(16, 1);
                    selAsk = (byte)rap;
                }
                else
                {
                    if (selAsk == 0)		// YES		00.03.07
                    {
                        // The fee index ignores the class: 721=1 with cup 2 reads
                        // tougijyou_sankahi_list[5].
                        num = scr_hensu[721] * 3 + selGrp;
                        if (sint_get(scr_hensu, 242) >= tougijyou_sankahi_list[num])
                        {
                            // On success the cup goes in scr_hensu[18], scr_flg[94] is set,
                            // scr_hensu[28] is zeroed and the fee is taken with a negative
                            // hen_gold_add, and then the screen is left. Without enough gold the
                            // dialog shows and stage 2 stays.
                            scr_hensu[18] = (short)selGrp;
                            scr_hensu[246] = (short)1;
                            scr_hensu[247] = (short)0;
                            scr_flg[94] = 1;
                            scr_hensu[28] = 0;
                            hen_gold_add(tougijyou_sankahi_list[num] * (-1));
                            not_flip_cnt = 1;
                        }
                        else
                        {
                            dialog("所持金が足りません!");
                        }
                    }
                    else//NO
                    {
                        selSys = 1;
                    }
                }
            }
            else if ((joyTrg & ((1 << 20) + (1 << 5))) != 0)//テンキー
            {
                // The key path repeats the touch path's Yes/No handling, so changes must be made
                // in both; this path plays the confirm sound before checking the gold.
                snd_req_sub(17, 1);
                if (selAsk == 0)		// YES		00.03.07
                {
                    num = scr_hensu[721] * 3 + selGrp;
                    if (sint_get(scr_hensu, 242) >= tougijyou_sankahi_list[num])
                    {
                        scr_hensu[18] = (short)selGrp;
                        scr_hensu[246] = (short)1;
                        scr_hensu[247] = (short)0;
                        scr_flg[94] = 1;
                        scr_hensu[28] = 0;
                        hen_gold_add(tougijyou_sankahi_list[num] * (-1));
                        not_flip_cnt = 1;
                    }
                    else
                    {
                        dialog("所持金が足りません!");
                    }
                }
                else//NO
                {
                    selSys = 1;
                }
            }
            else if ((joyCnt & ((1 << 2) + (1 << 8) + (1 << 17) + (1 << 19))) != 0)// ←→
            {
                snd_req_sub(16, 1);

                // Bits 2, 8, 17 and 19 of joyCnt toggle between Yes and No.
                selAsk = (byte)((selAsk + 1) & 1);
            }
            else if (((joyTrg & (1 << 21)) != 0) ||	// ×
                     ((joyTrg & (1 << 23)) != 0))
            {
                snd_req_sub(17, 1);
                // Cancel goes back to class selection and keeps the current class.
                selSys = 1;
            }
        }
    }
}
