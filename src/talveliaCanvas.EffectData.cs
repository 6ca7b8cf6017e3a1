/*
 * Decodes a binary effect file into per-file jagged tables of pattern data, and runs a fixed pool
 * of 150 effect slots that play those patterns each frame. LoadEffectData reads the file into
 * any_buff and hands it to readb_efe_data, which fills the ply_*_data / ply_*_size tables and the
 * *PtnDataCnt counts for one file index. efe_req claims a free slot and efe_control steps every
 * active slot each frame, counting down its start wait, calling play_effect and killing it once
 * its end flag is set. now_buff_no is set by efe_control before play_effect and is read by
 * efe_end_check, set_mov_point and set_en_data, so those helpers only make sense during that call.
 * efe_buff_reset drops the loaded tables for file index 0.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Object = UnityEngine.Object;

public partial class talveliaCanvas : MonoBehaviour
{
    /// <summary>
    /// Parses one effect file starting at buff_idx into the tables for file index efe_file_cnt. A
    /// 32-byte header holds eight (count, offset) pairs, one for each of the sections efe, img,
    /// mov, rol, li, en, si and km. The sections are then read in that order, each filled only when
    /// the read cursor sits exactly at its recorded offset.
    /// </summary>
    private void readb_efe_data(ref byte[] buff, int buff_idx, int efe_file_cnt)
    {
        int i, j, k;
        // ptn_ofs[k] holds the record count of section k and pos_ofs[k] its byte offset measured
        // from top_idx.
        int[] ptn_ofs = new int[8];
        int[] pos_ofs = new int[8];
        // Offsets in the header are relative to the first header byte, so the section checks
        // compare buff_idx - top_idx rather than buff_idx itself.
        int top_idx = buff_idx;

        // Every 16-bit field in the file is little-endian: bytes 0x34 0x12 give 0x1234.
        ptn_ofs[0] = (buff[buff_idx] & 0xff) + ((buff[buff_idx + 1] & 0xff) << 8);
        EPtnDataCnt[efe_file_cnt] = (short)ptn_ofs[0];
        // efe_num_max is overwritten by each file loaded, and efe_req validates effect numbers
        // against it.
        efe_num_max = (short)ptn_ofs[0];

        // Only the outer arrays are sized here from the header count; each inner array is
        // allocated once its record's own size byte has been read.
        ply_efe_data[efe_file_cnt] = new short[ptn_ofs[0]][];
        ply_efe_size[efe_file_cnt] = new byte[ptn_ofs[0]];

        buff_idx += 2;

        pos_ofs[0] = (buff[buff_idx] & 0xff) + ((buff[buff_idx + 1] & 0xff) << 8);
        buff_idx += 2;
        ptn_ofs[1] = (buff[buff_idx] & 0xff) + ((buff[buff_idx + 1] & 0xff) << 8);
        PtnDataCnt[efe_file_cnt] = (short)ptn_ofs[1];

        ply_img_data[efe_file_cnt] = new short[ptn_ofs[1]][];
        ply_img_no[efe_file_cnt] = new byte[ptn_ofs[1]];
        ply_cut_no[efe_file_cnt] = new byte[ptn_ofs[1]];
        ply_img_size[efe_file_cnt] = new byte[ptn_ofs[1]];

        buff_idx += 2;

        pos_ofs[1] = (buff[buff_idx] & 0xff) + ((buff[buff_idx + 1] & 0xff) << 8);
        buff_idx += 2;
        ptn_ofs[2] = (buff[buff_idx] & 0xff) + ((buff[buff_idx + 1] & 0xff) << 8);
        MPtnDataCnt[efe_file_cnt] = (short)ptn_ofs[2];

        ply_mov_data[efe_file_cnt] = new short[ptn_ofs[2]][];
        ply_mov_size[efe_file_cnt] = new byte[ptn_ofs[2]];

        buff_idx += 2;

        pos_ofs[2] = (buff[buff_idx] & 0xff) + ((buff[buff_idx + 1] & 0xff) << 8);
        buff_idx += 2;
        ptn_ofs[3] = (buff[buff_idx] & 0xff) + ((buff[buff_idx + 1] & 0xff) << 8);
        RPtnDataCnt[efe_file_cnt] = (short)ptn_ofs[3];


        ply_rol_data[efe_file_cnt] = new short[ptn_ofs[3]][];
        ply_rol_size[efe_file_cnt] = new byte[ptn_ofs[3]];

        buff_idx += 2;

        pos_ofs[3] = (buff[buff_idx] & 0xff) + ((buff[buff_idx + 1] & 0xff) << 8);
        buff_idx += 2;
        ptn_ofs[4] = (buff[buff_idx] & 0xff) + ((buff[buff_idx + 1] & 0xff) << 8);
        LiPtnDataCnt[efe_file_cnt] = (short)ptn_ofs[4];


        ply_li_data[efe_file_cnt] = new short[ptn_ofs[4]][];
        ply_li_size[efe_file_cnt] = new byte[ptn_ofs[4]];
        ply_lip_data[efe_file_cnt] = new short[ptn_ofs[4]][];
        ply_lip_size[efe_file_cnt] = new byte[ptn_ofs[4]];

        buff_idx += 2;

        pos_ofs[4] = (buff[buff_idx] & 0xff) + ((buff[buff_idx + 1] & 0xff) << 8);
        buff_idx += 2;
        ptn_ofs[5] = (buff[buff_idx] & 0xff) + ((buff[buff_idx + 1] & 0xff) << 8);
        EnPtnDataCnt[efe_file_cnt] = (short)ptn_ofs[5];


        ply_en_data[efe_file_cnt] = new short[ptn_ofs[5]][];
        ply_en_size[efe_file_cnt] = new byte[ptn_ofs[5]];

        buff_idx += 2;

        pos_ofs[5] = (buff[buff_idx] & 0xff) + ((buff[buff_idx + 1] & 0xff) << 8);
        buff_idx += 2;
        ptn_ofs[6] = (buff[buff_idx] & 0xff) + ((buff[buff_idx + 1] & 0xff) << 8);
        SiPtnDataCnt[efe_file_cnt] = (short)ptn_ofs[6];


        ply_si_data[efe_file_cnt] = new short[ptn_ofs[6]][];
        ply_si_size[efe_file_cnt] = new byte[ptn_ofs[6]];

        buff_idx += 2;

        pos_ofs[6] = (buff[buff_idx] & 0xff) + ((buff[buff_idx + 1] & 0xff) << 8);
        buff_idx += 2;
        ptn_ofs[7] = (buff[buff_idx] & 0xff) + ((buff[buff_idx + 1] & 0xff) << 8);
        KmPtnDataCnt[efe_file_cnt] = (short)ptn_ofs[7];


        ply_km_data[efe_file_cnt] = new short[ptn_ofs[7]][];
        ply_km_size[efe_file_cnt] = new byte[ptn_ofs[7]];

        buff_idx += 2;

        pos_ofs[7] = (buff[buff_idx] & 0xff) + ((buff[buff_idx + 1] & 0xff) << 8);
        // After the eight pairs the cursor is 32 bytes past top_idx, so pos_ofs[0] must be 32 for
        // the first section to be read.
        buff_idx += 2;

        // When the offset does not match, the whole section is skipped, its inner arrays stay
        // null, and the cursor does not move for the checks that follow.
        if (buff_idx - top_idx == pos_ofs[0])
        {
            for (i = 0; i < ptn_ofs[0]; i++)
            {
                ply_efe_size[efe_file_cnt][i] = (byte)(buff[buff_idx] & 0xff);
                // Each efe record is a size byte n followed by n 16-bit values; n+1 slots are
                // allocated, so the last slot stays 0.
                ply_efe_data[efe_file_cnt][i] = new short[ply_efe_size[efe_file_cnt][i] + 1];
                buff_idx++;

                for (j = 0; j < ply_efe_size[efe_file_cnt][i]; j++)
                {
                    // The (short) cast makes values of 0x8000 and above negative, so bytes 0xFF
                    // 0xFF are stored as -1.
                    ply_efe_data[efe_file_cnt][i][j] = (short)((buff[buff_idx] & 0xff) + ((buff[buff_idx + 1] & 0xff) << 8));
                    buff_idx += 2;
                }
            }
        }

        if (buff_idx - top_idx == pos_ofs[1])
        {
            for (i = 0; i < ptn_ofs[1]; i++)
            {
                // Each img record starts with three bytes (cut number, image number, entry count
                // n), followed by n 3-byte entries.
                ply_cut_no[efe_file_cnt][i] = (byte)(buff[buff_idx] & 0xff);
                ply_img_no[efe_file_cnt][i] = (byte)(buff[buff_idx + 1] & 0xff);
                ply_img_size[efe_file_cnt][i] = (byte)(buff[buff_idx + 2] & 0xff);
                // Each 3-byte entry unpacks into two slots: a 16-bit value at 2*j and a single
                // byte at 2*j+1. For n = 2 that is 4 slots filled from 6 bytes.
                ply_img_data[efe_file_cnt][i] = new short[ply_img_size[efe_file_cnt][i] * 2];
                buff_idx += 3;

                for (j = 0; j < ply_img_size[efe_file_cnt][i]; j++)
                {
                    ply_img_data[efe_file_cnt][i][0 + j * 2] = (short)((buff[buff_idx] & 0xff) + ((buff[buff_idx + 1] & 0xff) << 8));
                    ply_img_data[efe_file_cnt][i][1 + j * 2] = (short)((buff[buff_idx + 2] & 0xff));
                    buff_idx += 3;
                }
            }
        }

        if (buff_idx - top_idx == pos_ofs[2])
        {
            for (i = 0; i < ptn_ofs[2]; i++)
            {
                ply_mov_size[efe_file_cnt][i] = (byte)(buff[buff_idx] & 0xff);
                // Each mov record is a size byte n and two 16-bit header values (slots 0 and 1),
                // then n entries of 20 bytes that each unpack into 14 slots starting at 2 + 14*j.
                ply_mov_data[efe_file_cnt][i] = new short[ply_mov_size[efe_file_cnt][i] * 14 + 2];
                buff_idx++;

                ply_mov_data[efe_file_cnt][i][0] = (short)((buff[buff_idx] & 0xff) + ((buff[buff_idx + 1] & 0xff) << 8));
                buff_idx += 2;

                ply_mov_data[efe_file_cnt][i][1] = (short)((buff[buff_idx] & 0xff) + ((buff[buff_idx + 1] & 0xff) << 8));
                buff_idx += 2;

                for (j = 0; j < ply_mov_size[efe_file_cnt][i]; j++)
                {
                    ply_mov_data[efe_file_cnt][i][2 + j * 14] = (short)((buff[buff_idx] & 0xff) + ((buff[buff_idx + 1] & 0xff) << 8));
                    ply_mov_data[efe_file_cnt][i][3 + j * 14] = (short)((buff[buff_idx + 2] & 0xff) + ((buff[buff_idx + 3] & 0xff) << 8));
                    ply_mov_data[efe_file_cnt][i][4 + j * 14] = (short)((buff[buff_idx + 4] & 0xff) + ((buff[buff_idx + 5] & 0xff) << 8));
                    ply_mov_data[efe_file_cnt][i][5 + j * 14] = (short)((buff[buff_idx + 6] & 0xff) + ((buff[buff_idx + 7] & 0xff) << 8));
                    // These two bytes are stored without masking; since byte is unsigned in C#,
                    // the result is the same 0..255 as the masked fields around them.
                    ply_mov_data[efe_file_cnt][i][6 + j * 14] = buff[buff_idx + 8];
                    ply_mov_data[efe_file_cnt][i][7 + j * 14] = buff[buff_idx + 9];
                    ply_mov_data[efe_file_cnt][i][8 + j * 14] = (byte)(buff[buff_idx + 10] & 0xff);
                    ply_mov_data[efe_file_cnt][i][9 + j * 14] = (byte)(buff[buff_idx + 11] & 0xff);
                    ply_mov_data[efe_file_cnt][i][10 + j * 14] = (short)((buff[buff_idx + 12] & 0xff) + ((buff[buff_idx + 13] & 0xff) << 8));
                    ply_mov_data[efe_file_cnt][i][11 + j * 14] = (byte)(buff[buff_idx + 14] & 0xff);
                    ply_mov_data[efe_file_cnt][i][12 + j * 14] = (byte)(buff[buff_idx + 15] & 0xff);
                    ply_mov_data[efe_file_cnt][i][13 + j * 14] = (short)((buff[buff_idx + 16] & 0xff) + ((buff[buff_idx + 17] & 0xff) << 8));
                    ply_mov_data[efe_file_cnt][i][14 + j * 14] = (short)((buff[buff_idx + 18] & 0xff));
                    ply_mov_data[efe_file_cnt][i][15 + j * 14] = (short)((buff[buff_idx + 19] & 0xff));
                    buff_idx += 20;
                }
            }
        }

        if (buff_idx - top_idx == pos_ofs[3])
        {
            for (i = 0; i < ptn_ofs[3]; i++)
            {
                ply_rol_size[efe_file_cnt][i] = (byte)(buff[buff_idx] & 0xff);
                // A rol record has the same 14-slot stride as mov, but its header is one byte
                // (slot 0) plus one 16-bit value (slot 1), and each entry takes 19 bytes.
                ply_rol_data[efe_file_cnt][i] = new short[ply_rol_size[efe_file_cnt][i] * 14 + 2];
                buff_idx++;

                ply_rol_data[efe_file_cnt][i][0] = (short)((buff[buff_idx] & 0xff));
                ply_rol_data[efe_file_cnt][i][1] = (short)((buff[buff_idx + 1] & 0xff) + ((buff[buff_idx + 2] & 0xff) << 8));
                buff_idx += 3;

                for (j = 0; j < ply_rol_size[efe_file_cnt][i]; j++)
                {
                    ply_rol_data[efe_file_cnt][i][2 + j * 14] = (short)((buff[buff_idx] & 0xff) + ((buff[buff_idx + 1] & 0xff) << 8));
                    ply_rol_data[efe_file_cnt][i][3 + j * 14] = (short)((buff[buff_idx + 2] & 0xff) + ((buff[buff_idx + 3] & 0xff) << 8));
                    ply_rol_data[efe_file_cnt][i][4 + j * 14] = (short)((buff[buff_idx + 4] & 0xff) + ((buff[buff_idx + 5] & 0xff) << 8));
                    ply_rol_data[efe_file_cnt][i][5 + j * 14] = (short)((buff[buff_idx + 6] & 0xff) + ((buff[buff_idx + 7] & 0xff) << 8));
                    ply_rol_data[efe_file_cnt][i][6 + j * 14] = buff[buff_idx + 8];
                    ply_rol_data[efe_file_cnt][i][7 + j * 14] = buff[buff_idx + 9];
                    ply_rol_data[efe_file_cnt][i][8 + j * 14] = buff[buff_idx + 10];
                    ply_rol_data[efe_file_cnt][i][9 + j * 14] = buff[buff_idx + 11];
                    ply_rol_data[efe_file_cnt][i][10 + j * 14] = (byte)(buff[buff_idx + 12] & 0xff);
                    ply_rol_data[efe_file_cnt][i][11 + j * 14] = (byte)(buff[buff_idx + 13] & 0xff);
                    ply_rol_data[efe_file_cnt][i][12 + j * 14] = (byte)(buff[buff_idx + 14] & 0xff);
                    ply_rol_data[efe_file_cnt][i][13 + j * 14] = (short)((buff[buff_idx + 15] & 0xff) + ((buff[buff_idx + 16] & 0xff) << 8));
                    ply_rol_data[efe_file_cnt][i][14 + j * 14] = (byte)(buff[buff_idx + 17] & 0xff);
                    ply_rol_data[efe_file_cnt][i][15 + j * 14] = (byte)(buff[buff_idx + 18] & 0xff);
                    buff_idx += 19;
                }
            }
        }

        if (buff_idx - top_idx == pos_ofs[4])
        {
            // lipt_idx counts the point records already stored for the current li record, so the
            // points of each line are packed one after another into ply_lip_data.
            int lipt_idx = 0;
            line_cnt_keep[efe_file_cnt] = new short[ptn_ofs[4]][];
            for (i = 0; i < ptn_ofs[4]; i++)
            {
                // Each li record carries two size bytes: n line entries for ply_li_data, and m
                // point records for ply_lip_data, which gets 4 slots per point.
                ply_li_size[efe_file_cnt][i] = (byte)(buff[buff_idx] & 0xff);
                ply_li_data[efe_file_cnt][i] = new short[ply_li_size[efe_file_cnt][i] * 2 + 4];
                buff_idx++;

                ply_lip_size[efe_file_cnt][i] = (byte)(buff[buff_idx] & 0xff);
                ply_lip_data[efe_file_cnt][i] = new short[ply_lip_size[efe_file_cnt][i] * 4];
                line_cnt_keep[efe_file_cnt][i] = new short[ply_li_size[efe_file_cnt][i]];
                buff_idx++;

                // The four header bytes fill slots 0..3, and the line entries start at slot 4.
                ply_li_data[efe_file_cnt][i][0] = (short)(buff[buff_idx] & 0xff);
                ply_li_data[efe_file_cnt][i][1] = (short)((buff[buff_idx + 1] & 0xff));
                ply_li_data[efe_file_cnt][i][2] = (short)((buff[buff_idx + 2] & 0xff));
                ply_li_data[efe_file_cnt][i][3] = (short)((buff[buff_idx + 3] & 0xff));
                buff_idx += 4;
                lipt_idx = 0;
                for (j = 0; j < ply_li_size[efe_file_cnt][i]; j++)
                {
                    // Each line entry is a point count c (kept in slot 4 + 2*j and copied to
                    // line_cnt_keep) and one more byte, followed directly by c 4-byte point
                    // records.
                    ply_li_data[efe_file_cnt][i][4 + j * 2] = (short)((buff[buff_idx] & 0xff));
                    ply_li_data[efe_file_cnt][i][5 + j * 2] = (short)((buff[buff_idx + 1] & 0xff));
                    buff_idx += 2;
                    line_cnt_keep[efe_file_cnt][i][j] = ply_li_data[efe_file_cnt][i][4 + j * 2];
                    for (k = 0; k < ply_li_data[efe_file_cnt][i][4 + j * 2]; k++)
                    {
                        ply_lip_data[efe_file_cnt][i][0 + k * 4 + lipt_idx * 4] = buff[buff_idx];
                        ply_lip_data[efe_file_cnt][i][1 + k * 4 + lipt_idx * 4] = buff[buff_idx + 1];
                        ply_lip_data[efe_file_cnt][i][2 + k * 4 + lipt_idx * 4] = buff[buff_idx + 2];
                        ply_lip_data[efe_file_cnt][i][3 + k * 4 + lipt_idx * 4] = buff[buff_idx + 3];
                        buff_idx += 4;
                    }
                    lipt_idx += line_cnt_keep[efe_file_cnt][i][j];
                }
            }
        }

        if (buff_idx - top_idx == pos_ofs[5])
        {
            for (i = 0; i < ptn_ofs[5]; i++)
            {
                ply_en_size[efe_file_cnt][i] = (byte)(buff[buff_idx] & 0xff);
                // An en record is a size byte, one header byte in slot 0, and entries of 10 bytes
                // (one 16-bit value and 8 bytes) that unpack into 9 slots at 1 + 9*j.
                ply_en_data[efe_file_cnt][i] = new short[ply_en_size[efe_file_cnt][i] * 10 + 1];
                buff_idx++;

                ply_en_data[efe_file_cnt][i][0] = (short)((buff[buff_idx] & 0xff));
                buff_idx++;

                for (j = 0; j < ply_en_size[efe_file_cnt][i]; j++)
                {
                    ply_en_data[efe_file_cnt][i][1 + j * 9] = (short)((buff[buff_idx] & 0xff) + ((buff[buff_idx + 1] & 0xff) << 8));
                    ply_en_data[efe_file_cnt][i][2 + j * 9] = buff[buff_idx + 2];
                    ply_en_data[efe_file_cnt][i][3 + j * 9] = buff[buff_idx + 3];
                    ply_en_data[efe_file_cnt][i][4 + j * 9] = (byte)(buff[buff_idx + 4] & 0xff);
                    ply_en_data[efe_file_cnt][i][5 + j * 9] = (byte)(buff[buff_idx + 5] & 0xff);
                    ply_en_data[efe_file_cnt][i][6 + j * 9] = (byte)(buff[buff_idx + 6] & 0xff);
                    ply_en_data[efe_file_cnt][i][7 + j * 9] = (byte)(buff[buff_idx + 7] & 0xff);
                    ply_en_data[efe_file_cnt][i][8 + j * 9] = (byte)(buff[buff_idx + 8] & 0xff);
                    ply_en_data[efe_file_cnt][i][9 + j * 9] = (byte)(buff[buff_idx + 9] & 0xff);
                    buff_idx += 10;
                }
            }
        }

        if (buff_idx - top_idx == pos_ofs[6])
        {
            for (i = 0; i < ptn_ofs[6]; i++)
            {
                ply_si_size[efe_file_cnt][i] = (byte)(buff[buff_idx] & 0xff);
                // An si entry takes 19 bytes: four 16-bit values and 11 single bytes, giving 15
                // slots at 1 + 15*j after the header byte in slot 0.
                ply_si_data[efe_file_cnt][i] = new short[ply_si_size[efe_file_cnt][i] * 15 + 1];
                buff_idx++;

                ply_si_data[efe_file_cnt][i][0] = (short)((buff[buff_idx] & 0xff));
                buff_idx++;

                for (j = 0; j < ply_si_size[efe_file_cnt][i]; j++)
                {
                    ply_si_data[efe_file_cnt][i][1 + j * 15] = (short)((buff[buff_idx] & 0xff) + ((buff[buff_idx + 1] & 0xff) << 8));
                    ply_si_data[efe_file_cnt][i][2 + j * 15] = (short)((buff[buff_idx + 2] & 0xff) + ((buff[buff_idx + 3] & 0xff) << 8));
                    ply_si_data[efe_file_cnt][i][3 + j * 15] = (short)((buff[buff_idx + 4] & 0xff) + ((buff[buff_idx + 5] & 0xff) << 8));
                    ply_si_data[efe_file_cnt][i][4 + j * 15] = (short)((buff[buff_idx + 6] & 0xff) + ((buff[buff_idx + 7] & 0xff) << 8));
                    ply_si_data[efe_file_cnt][i][5 + j * 15] = buff[buff_idx + 8];
                    ply_si_data[efe_file_cnt][i][6 + j * 15] = (byte)(buff[buff_idx + 9] & 0xff);
                    ply_si_data[efe_file_cnt][i][7 + j * 15] = (byte)(buff[buff_idx + 10] & 0xff);
                    ply_si_data[efe_file_cnt][i][8 + j * 15] = (byte)(buff[buff_idx + 11] & 0xff);
                    ply_si_data[efe_file_cnt][i][9 + j * 15] = (byte)(buff[buff_idx + 12] & 0xff);
                    ply_si_data[efe_file_cnt][i][10 + j * 15] = (byte)(buff[buff_idx + 13] & 0xff);
                    ply_si_data[efe_file_cnt][i][11 + j * 15] = (byte)(buff[buff_idx + 14] & 0xff);
                    ply_si_data[efe_file_cnt][i][12 + j * 15] = (byte)(buff[buff_idx + 15] & 0xff);
                    ply_si_data[efe_file_cnt][i][13 + j * 15] = (byte)(buff[buff_idx + 16] & 0xff);
                    ply_si_data[efe_file_cnt][i][14 + j * 15] = (byte)(buff[buff_idx + 17] & 0xff);
                    ply_si_data[efe_file_cnt][i][15 + j * 15] = (byte)(buff[buff_idx + 18] & 0xff);
                    buff_idx += 19;
                }
            }
        }

        if (buff_idx - top_idx == pos_ofs[7])
        {
            for (i = 0; i < ptn_ofs[7]; i++)
            {
                ply_km_size[efe_file_cnt][i] = (byte)(buff[buff_idx] & 0xff);
                // A km entry takes 19 bytes: six 16-bit values and 7 single bytes, giving 13 slots
                // at 1 + 13*j after the header byte in slot 0.
                ply_km_data[efe_file_cnt][i] = new short[ply_km_size[efe_file_cnt][i] * 13 + 1];
                buff_idx++;

                ply_km_data[efe_file_cnt][i][0] = (short)((buff[buff_idx] & 0xff));
                buff_idx++;

                for (j = 0; j < ply_km_size[efe_file_cnt][i]; j++)
                {
                    // The high byte is not masked here; because byte is unsigned, the shifted
                    // value is still 0..0xFF00, and the short cast again maps 0x8000 and above to
                    // negative values.
                    ply_km_data[efe_file_cnt][i][1 + j * 13] = (short)((buff[buff_idx] & 0xff) + ((buff[buff_idx + 1]) << 8));
                    ply_km_data[efe_file_cnt][i][2 + j * 13] = (short)((buff[buff_idx + 2] & 0xff) + ((buff[buff_idx + 3]) << 8));
                    ply_km_data[efe_file_cnt][i][3 + j * 13] = (short)((buff[buff_idx + 4] & 0xff) + ((buff[buff_idx + 5]) << 8));
                    ply_km_data[efe_file_cnt][i][4 + j * 13] = (short)((buff[buff_idx + 6] & 0xff) + ((buff[buff_idx + 7]) << 8));
                    ply_km_data[efe_file_cnt][i][5 + j * 13] = (short)((buff[buff_idx + 8] & 0xff) + ((buff[buff_idx + 9]) << 8));
                    ply_km_data[efe_file_cnt][i][6 + j * 13] = (short)((buff[buff_idx + 10] & 0xff) + ((buff[buff_idx + 11]) << 8));
                    ply_km_data[efe_file_cnt][i][7 + j * 13] = buff[buff_idx + 12];
                    ply_km_data[efe_file_cnt][i][8 + j * 13] = (byte)(buff[buff_idx + 13] & 0xff);
                    ply_km_data[efe_file_cnt][i][9 + j * 13] = (byte)(buff[buff_idx + 14] & 0xff);
                    ply_km_data[efe_file_cnt][i][10 + j * 13] = (byte)(buff[buff_idx + 15] & 0xff);
                    ply_km_data[efe_file_cnt][i][11 + j * 13] = (byte)(buff[buff_idx + 16] & 0xff);
                    ply_km_data[efe_file_cnt][i][12 + j * 13] = (byte)(buff[buff_idx + 17] & 0xff);
                    ply_km_data[efe_file_cnt][i][13 + j * 13] = (byte)(buff[buff_idx + 18] & 0xff);
                    buff_idx += 19;
                }
            }
        }
    }

    /// <summary>
    /// Loads the named resource into the shared any_buff and parses it from offset 0. The tables
    /// for efe_file_cnt are only touched when res_data_read returns a positive value, so a failed
    /// read leaves the previous data in place.
    /// </summary>
    private void LoadEffectData(string file_name, int efe_file_cnt)
    {
        int ret = res_data_read(file_name, ref any_buff, 0);
        if (ret > 0)
        {
            readb_efe_data(ref any_buff, 0, efe_file_cnt);
        }
    }

    /// <summary>
    /// Releases the parsed tables so the next load starts from empty arrays. It clears the inner
    /// arrays using the stored pattern counts, then the outer arrays, and finishes with a forced
    /// garbage collection.
    /// </summary>
    private void efe_buff_reset()
    {
        int i;
        int j;

        // Only file index 0 is cleared, which matches efe_req accepting file number 0 alone.
        for (j = 0; j < 1; j++)
        {
            if (ply_efe_data[j] != null)
            {
                // The loop bound comes from the count saved at load time, and the *PtnDataCnt
                // arrays themselves are left unchanged.
                for (i = 0; i < EPtnDataCnt[j]; i++)
                {
                    ply_efe_data[j][i] = null;
                }
                ply_efe_size[j] = null;
                ply_efe_data[j] = null;
            }
            if (ply_rol_data[j] != null)
            {
                for (i = 0; i < RPtnDataCnt[j]; i++)
                {
                    ply_rol_data[j][i] = null;
                }
                ply_rol_size[j] = null;
                ply_rol_data[j] = null;
            }
            if (ply_mov_data[j] != null)
            {
                for (i = 0; i < MPtnDataCnt[j]; i++)
                {
                    ply_mov_data[j][i] = null;
                }
                ply_mov_size[j] = null;
                ply_mov_data[j] = null;
            }
            if (ply_img_data[j] != null)
            {
                for (i = 0; i < PtnDataCnt[j]; i++)
                {
                    ply_img_data[j][i] = null;
                }
                ply_img_size[j] = null;
                ply_img_data[j] = null;
            }
            if (ply_li_data[j] != null)
            {
                for (i = 0; i < LiPtnDataCnt[j]; i++)
                {
                    ply_li_data[j][i] = null;
                }
                ply_li_size[j] = null;
                ply_li_data[j] = null;
            }
            if (ply_lip_data[j] != null)
            {
                for (i = 0; i < LiPtnDataCnt[j]; i++)
                {
                    ply_lip_data[j][i] = null;
                }
                ply_lip_size[j] = null;
                ply_lip_data[j] = null;
            }
            if (ply_en_data[j] != null)
            {
                for (i = 0; i < EnPtnDataCnt[j]; i++)
                {
                    ply_en_data[j][i] = null;
                }
                ply_en_size[j] = null;
                ply_en_data[j] = null;
            }
            if (ply_km_data[j] != null)
            {
                for (i = 0; i < KmPtnDataCnt[j]; i++)
                {
                    ply_km_data[j][i] = null;
                }
                ply_km_size[j] = null;
                ply_km_data[j] = null;
            }
            if (ply_si_data[j] != null)
            {
                for (i = 0; i < SiPtnDataCnt[j]; i++)
                {
                    ply_si_data[j][i] = null;
                }
                ply_si_size[j] = null;
                ply_si_data[j] = null;
            }
            // ply_cut_no and ply_img_no are cleared here without a null check, since setting a
            // null reference to null has no effect.
            ply_cut_no[j] = null;
            ply_img_no[j] = null;
        }

        // GC.Collect forces a full collection right away so the dropped arrays are reclaimed now
        // rather than at some later point.
        GC.Collect();
    }

    /// <summary>
    /// Returns 1 when the current slot (now_buff_no) has finished. The code counts how many leading
    /// entries of efe_ani_idx have a low byte of 0xff, up to 41 entries, and compares that count
    /// with the slot's end index.
    /// </summary>
    private int efe_end_check()
    {
        int i = 0;

        // The (& 0xff) test makes any stored value whose low byte is 0xff, such as -1 in a short,
        // count as a finished entry.
        while ((efe_ani_idx[now_buff_no][i] & 0xff) == 0xff)
        {
            i++;
            if (i == 41)
            {
                break;
            }
        }

        // With end index 3 and the first three entries finished, i = 3 and the result is 1. If no
        // entry is finished, i = 0 and the result is always 0. After efe_init the end index is -1,
        // so a single finished entry already returns 1.
        if (efe_buff_data_efe_ani_end_idx[now_buff_no] <= i && i != 0)
        {
            return 1;
        }

        return 0;
    }

    /// <summary>
    /// Returns a slot to its idle state. Besides the per-slot arrays, it also resets shared drawing
    /// state (oku_flg, tenmetu_draw_flg, the img_* values, both animation scales and keep_tag), so
    /// claiming or killing any slot resets that state for all of them.
    /// </summary>
    private void efe_init(int buff_no)
    {
        // An effect number of -1 marks the slot as free; efe_req looks for this value and
        // efe_control skips slots that have it.
        efe_buff_data_efe_no[buff_no] = -1;
        efe_buff_data_x[buff_no] = 0;
        efe_buff_data_y[buff_no] = 0;

        // 41 is the number of animation entries per slot, and it is the same limit efe_end_check
        // scans up to.
        for (int i = 0; i < 41; i++)
        {
            efe_ani_cnt[buff_no][i] = 0;
            efe_ani_idx[buff_no][i] = 0;
        }
        efe_buff_data_efe_ani_end_idx[buff_no] = -1;
        efe_buff_data_wait_cnt[buff_no] = 0;
        efe_buff_data_end_flg[buff_no] = 0;
        efe_buff_data_mode[buff_no] = 0;
        efe_buff_data_efe_file_no[buff_no] = 0;
        efe_buff_data_shake_cnt[buff_no] = 0;
        all_efe_time[buff_no] = 0;
        oku_flg = 0;
        tenmetu_draw_flg = 0;

        img_scale_level = 100;
        img_kaiten_ang = 0;
        img_alpha_level = 0;
        img_hanten_mode = 0;

        // efe_mov_ani_scale and efe_rol_ani_scale are shared values reset to 4096, not values kept
        // per slot.
        efe_mov_ani_scale = 4096;
        efe_rol_ani_scale = 4096;

        keep_tag = -1;
    }

    /// <summary>
    /// Full reset of the effect system: calls efe_hen_init with the given bitmap and cut start
    /// values, clears all 150 slots, and zeroes the request counter and the starting offset used by
    /// efe_req.
    /// </summary>
    private void efe_all_reset(int bmp_st, int cut_st)
    {
        efe_hen_init(bmp_st, cut_st);

        for (int i = 0; i < 150; i++)
        {
            efe_init(i);
        }

        next_control_free = 0;
        effect_req_cnt = 0;
        efe_req_st_ofs = 0;
    }

    /// <summary>
    /// Claims the first free slot at or after efe_req_st_ofs and records what to play, where, and
    /// after how many frames. It returns the slot index, or -1 when the arguments are out of range
    /// or no free slot exists. The pal argument is not read.
    /// </summary>
    private int efe_req(int efe_file_no, int efe_no, int x, int y, int mode, int wait, int pal)
    {
        // Only file number 0 is accepted, and efe_no must be below the pattern count of the most
        // recently loaded file.
        if (efe_file_no < 0 || efe_file_no >= 1 ||
            efe_no < 0 || efe_no >= efe_num_max)
        {
            return -1;
        }

        // Slots below efe_req_st_ofs are never handed out by this search.
        for (int i = efe_req_st_ofs; i < 150; i++)
        {
            if (efe_buff_data_efe_no[i] == -1)
            {
                // efe_init runs before the fields are filled, so nothing from the slot's previous
                // effect remains.
                efe_init(i);

                efe_buff_data_efe_no[i] = (short)efe_no;
                efe_buff_data_x[i] = (short)x;
                efe_buff_data_y[i] = (short)y;
                efe_buff_data_mode[i] = (byte)mode;
                efe_buff_data_efe_file_no[i] = (short)efe_file_no;
                // The start delay is wait plus the global wait_ofs, truncated to a byte: 250 + 10
                // wraps around to 4.
                efe_buff_data_mk_wait[i] = (byte)(wait + wait_ofs);

                effect_req_cnt++;

                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Frees a slot and lowers the active count without letting it go below 0. Passing -1, the
    /// failure value of efe_req, does nothing.
    /// </summary>
    private void efe_kill(int buff_no)
    {
        if (buff_no != -1)
        {
            efe_init(buff_no);
            if (effect_req_cnt > 0)
            {
                effect_req_cnt--;
            }
        }
    }

    /// <summary>
    /// Per-frame driver for the pool. For each active slot it either kills it (end flag set),
    /// counts down its start delay, or plays one frame of it. In the playing case it publishes the
    /// slot index in now_buff_no and then advances that slot's total time.
    /// </summary>
    private void efe_control()
    {
        int i;

        // The four character draw flags are cleared each frame, before any effect runs.
        for (i = 0; i < 4; i++)
        {
            efe_chr_draw_flg[i] = false;
        }


        for (i = 0; i < 150; i++)
        {
            if (efe_buff_data_efe_no[i] != -1)
            {
                // A slot whose end flag was raised during the previous frame is freed here,
                // without being drawn again.
                if (efe_buff_data_end_flg[i] == 1)
                {
                    efe_kill(i);
                }
                else if (efe_buff_data_mk_wait[i] > 0)
                {
                    efe_buff_data_mk_wait[i]--;
                }
                else
                {
                    // now_buff_no must be set before play_effect, because the helpers it reaches
                    // look up per-slot data through this index.
                    now_buff_no = (short)i;
                    // SCREEN_OFS_X is added to x only; y is passed through unchanged.
                    play_effect(efe_buff_data_efe_no[i], SCREEN_OFS_X + efe_buff_data_x[i], efe_buff_data_y[i]);
                    all_efe_time[now_buff_no]++;
                }
            }
        }
    }

    /// <summary>
    /// Brings an angle in degrees into the range 0..359 by adding or subtracting 360 repeatedly:
    /// -30 becomes 330, and 725 becomes 5.
    /// </summary>
    private short hosei_ang_return(short ang)
    {
        for (; ang < 0; ang += 360) ;

        for (; ang >= 360; ang -= 360) ;

        return ang;
    }

    /// <summary>
    /// Computes the current position of move element efe_idx of slot now_buff_no and writes it to
    /// pos[0..1]. Each call starts again from the start point (Fx, Fy) and replays every elapsed
    /// frame, either in a straight line or along a curve, depending on efe_mov_ani_Hang.
    /// </summary>
    private void set_mov_point(ref int[] pos, int efe_idx)
    {
        int san_x = 0;
        int san_y = 0;
        int cnt;
        int d = 0;
        short ang;
        short hosei;
        short HanangleA = 0;
        short set_ang = 0;
        char flg = '\0';
        short koma_hosei = 1;
        int[] xy = new int[2];

        // Before UpStart frames have elapsed, the element stays at its start point.
        pos[0] = efe_mov_ani_Fx;
        pos[1] = efe_mov_ani_Fy;

        if (efe_mov_ani_UpStart <= efe_ani_cnt[now_buff_no][efe_idx])
        {
            if (efe_mov_ani_Hang == 0)
            {
                // Per-frame acceleration is summed across the elapsed frames: Upx*(0+1+...+n).
                // With Upx = 2 and n = 3 frames past UpStart, san_x = 2*6 = 12.
                for (cnt = 0; cnt <= efe_ani_cnt[now_buff_no][efe_idx] - efe_mov_ani_UpStart; cnt++)
                {
                    san_x += efe_mov_ani_Upx * cnt;
                    san_y += efe_mov_ani_Upy * cnt;
                }

                // pmx and pmy give the direction of travel on each axis, and the result is clamped
                // so it never goes past the end point in that direction.
                if (pmx < 0)
                {
                    pos[0] -= mov_samx + san_x;
                    if (pos[0] < efe_mov_ani_Ex)
                    {
                        pos[0] = efe_mov_ani_Ex;
                    }
                }
                else
                {
                    pos[0] += mov_samx + san_x;
                    if (pos[0] > efe_mov_ani_Ex)
                    {
                        pos[0] = efe_mov_ani_Ex;
                    }
                }

                if (pmy < 0)
                {
                    pos[1] -= mov_samy + san_y;
                    if (pos[1] < efe_mov_ani_Ey)
                    {
                        pos[1] = efe_mov_ani_Ey;
                    }
                }
                else
                {
                    pos[1] += mov_samy + san_y;
                    if (pos[1] > efe_mov_ani_Ey)
                    {
                        pos[1] = efe_mov_ani_Ey;
                    }
                }
            }
            else
            {
                // mov_samx and mov_samy are overwritten with their quotient by the elapsed frame
                // count, so the reduced step stays in shared state after this call.
                if (efe_ani_cnt[now_buff_no][efe_idx] - efe_mov_ani_UpStart > 0)
                {
                    mov_samx = (short)(mov_samx / (efe_ani_cnt[now_buff_no][efe_idx] - efe_mov_ani_UpStart));
                    mov_samy = (short)(mov_samy / (efe_ani_cnt[now_buff_no][efe_idx] - efe_mov_ani_UpStart));
                }

                // The curve angle d is normalized first. Below 180, koma_hosei = -1 turns the
                // curve the other way; otherwise HanangleA becomes the angle measured the other
                // way round (270 becomes 90).
                d = efe_mov_ani_Hang;
                d = HanangleA = hosei_ang_return((short)d);
                if (d < 180)
                {
                    koma_hosei = -1;
                }
                else
                {
                    HanangleA = (short)(360 - HanangleA);
                }

                // ang is the straight-line direction from start to end, and each rotation below is
                // taken relative to it.
                ang = sub_deg_get(efe_mov_ani_Fx, efe_mov_ani_Fy, efe_mov_ani_Ex, efe_mov_ani_Ey);

                for (cnt = 0; cnt < efe_ani_cnt[now_buff_no][efe_idx] - efe_mov_ani_UpStart; cnt++)
                {
                    san_x = mov_samx + efe_mov_ani_Upx * cnt;
                    san_y = mov_samy + efe_mov_ani_Upy * cnt;

                    set_ang = (short)(ang + d);

                    // From AngStart onward, the heading is re-aimed at the end point from the
                    // current position on every step.
                    if (efe_mov_ani_AngStart <= cnt)
                    {
                        set_ang = sub_deg_get(pos[0], pos[1], efe_mov_ani_Ex, efe_mov_ani_Ey);

                        if (flg == 0)
                        {
                            // Each step moves the curve angle toward 0. For example, with Hang =
                            // 270, HanangleA = 90, koma - UpStart = 10 and Sang = 0, hosei = 18,
                            // and d goes 288, 306, 324, 342, 360 (which becomes 0). Integer
                            // division here needs efe_mov_ani_koma to differ from UpStart.
                            hosei = (short)((((HanangleA / (efe_mov_ani_koma - efe_mov_ani_UpStart)) << 1) + efe_mov_ani_Sang * cnt) * koma_hosei);
                            d += hosei;
                            d = hosei_ang_return((short)d);
                            // Once d is within hosei of 0 or 360, it snaps to 0 and flg stops any
                            // further curving; in the trace above this happens at d = 0.
                            if (0 + hosei > d || 360 - hosei < d)
                            {
                                d = 0;
                                flg = (char)1;
                            }
                            set_ang += (short)d;
                        }

                        // Within 20 degrees of straight, the step becomes the remaining distance
                        // divided by the remaining frames. The sign goes into pmx/pmy and the
                        // magnitude stays positive: 30 px left over 3 frames gives step 10 with
                        // pmx = -1.
                        if (d <= 20 || d >= 340)
                        {
                            san_x = (efe_mov_ani_Ex - pos[0]) / (efe_mov_ani_koma - cnt - efe_mov_ani_UpStart);
                            san_y = (efe_mov_ani_Ey - pos[1]) / (efe_mov_ani_koma - cnt - efe_mov_ani_UpStart);
                            pmy = pmx = (sbyte)(1);

                            if (san_x < 0)
                            {
                                pmx = -1;
                                san_x *= -1;
                            }
                            if (san_y < 0)
                            {
                                pmy = -1;
                                san_y *= -1;
                            }
                        }
                    }

                    // While a rotation is being applied, a zero component is raised to 1, so the
                    // step still has length on that axis when it is rotated.
                    if (set_ang - ang != 0)
                    {
                        if (san_x == 0)
                        {
                            san_x = 1;
                        }
                        if (san_y == 0)
                        {
                            san_y = 1;
                        }
                    }

                    xy[0] = san_x;
                    xy[1] = san_y;
                    // The step vector is passed to spr_rotate with the angle relative to the
                    // straight path, and the result is applied to pos through set_mov_xy.
                    spr_rotate(set_ang - ang, 0, 0, ref xy);

                    san_x = xy[0];
                    san_y = xy[1];

                    set_mov_xy(ref pos, san_x, san_y);
                }
            }

            // On the final frame (koma - 1), or when the animation has a single frame, the
            // position snaps to the end point, which removes any rounding drift from the steps.
            if (efe_mov_ani_koma - 1 == efe_ani_cnt[now_buff_no][efe_idx] || efe_mov_ani_koma == 1)
            {
                pos[0] = efe_mov_ani_Ex;
                pos[1] = efe_mov_ani_Ey;
            }
        }
    }

    /// <summary>
    /// Computes the current value of en element efe_idx for slot now_buff_no as FHan + UpHan*n +
    /// UpKHan*(0+1+...+n), where n is its frame count, and clamps it at 0. With FHan = 10, UpHan =
    /// 2, UpKHan = 1 and n = 3, the result is 10 + 6 + 6 = 22.
    /// </summary>
    private void set_en_data(ref int[] Han, int efe_idx)
    {
        Han[0] = efe_en_ani_FHan;
        Han[0] += efe_en_ani_UpHan * efe_ani_cnt[now_buff_no][efe_idx];

        // The loop includes i = n, so the accumulated term grows by n on frame n.
        for (int i = 0; i <= efe_ani_cnt[now_buff_no][efe_idx]; i++)
        {
            Han[0] += efe_en_ani_UpKHan * i;
        }

        // Negative results are clamped to 0, so a value that shrinks over time stops at zero
        // rather than going below it.
        if (Han[0] < 0)
        {
            Han[0] = 0;
        }
    }
}
