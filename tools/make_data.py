#!/usr/bin/env python3
"""Writes the game's data files under Assets/Resources/Data in the layouts their reading code
implies: the maps and event scripts of the small world the jobs run on, and blank images.

Run from anywhere: python3 tools/make_data.py
"""
import os
import struct
import zlib

DATA = os.path.join(os.path.dirname(os.path.abspath(__file__)), "..", "Assets", "Resources", "Data")


def write(name, data):
    with open(os.path.join(DATA, name + ".bytes"), "wb") as f:
        f.write(bytes(data))


def png(width, height):
    """A blank (transparent) RGBA image."""
    def chunk(kind, body):
        return struct.pack(">I", len(body)) + kind + body + struct.pack(">I", zlib.crc32(kind + body) & 0xffffffff)
    raw = (b"\0" + b"\0" * (width * 4)) * height
    return (b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", struct.pack(">IIBBBBB", width, height, 8, 6, 0, 0, 0))
            + chunk(b"IDAT", zlib.compress(raw, 9)) + chunk(b"IEND", b""))


def dataset(records):
    """dataset_read's layout: a table of u32 LE offsets (one a record, then the end), the records."""
    offsets, pos = [], 4 * (len(records) + 1)
    for r in records:
        offsets.append(pos)
        pos += len(r)
    offsets.append(pos)
    return b"".join(struct.pack("<I", o) for o in offsets) + b"".join(bytes(r) for r in records)


def sjis(text):
    return text.encode("cp932")


# ---------------------------------------------------------------- event scripts
class L:
    """A label reference: the bytes FC n, read as the label's address or the word stored there."""
    def __init__(self, n):
        self.n = n


class Script:
    """Bytecode as scr_go reads it: an opcode byte, then 16-bit little-endian operand words."""

    def __init__(self):
        self.b = bytearray()

    def label(self, n):
        assert 0 <= n < 200, n		# scr_init clears labels 0..199 for each map
        self.b += bytes([0xff, 0xfc, n])

    def word(self, w):
        if isinstance(w, L):
            self.b += bytes([0xfc, w.n])
        else:
            # A literal whose low byte is FC..FE would be read as a label reference.
            assert 0 <= w < 0x10000 and not 0xfc <= (w & 0xff) <= 0xfe, w
            self.b += struct.pack("<H", w)

    def op(self, code, *words):
        self.b.append(code)
        for w in words:
            self.word(w)

    def raw(self, data):
        self.b += bytes(data)

    def text(self, s):
        """Message text: Shift_JIS, a line end is a zero byte, \\E ends the message."""
        for i, line in enumerate(s.split("\n")):
            if i:
                self.b.append(0)
            self.b += sjis(line)
        self.b += b"\\E"

    # The opcodes the scripts use.
    def end_frame(self): self.op(0)
    def jump(self, l): self.op(1, L(l))
    def message(self, l): self.op(2, L(l))
    def set_flag(self, f, v): self.op(23, f, v)
    def set_var(self, i, v): self.op(24, i, v)
    def if_flag(self, f, v, l): self.op(25, f, v, L(l))
    def if_var(self, i, cmp, n, l): self.op(26, {"!=": 246, "==": 247, "<": 248, ">": 249, "<=": 250, ">=": 251}[cmp], i, n, L(l))
    def set_addr(self, work, l): self.op(32, L(work), L(l))
    def warp(self): self.op(33, 0)
    def bgm(self, n): self.op(43, n)

    def table_addr(self, var, work, l):
        """scr_hensu[var] = the address of label l, through the work word at label work."""
        self.set_addr(work, l)
        self.set_var(var, L(work))


def character(sep, image, muki, kind, move, x, y, w=1, h=1, spd=5, hp=100, flg2=0, flg_lo=0, flg_hi=0, eve=0, cond=b""):
    """A character table record (char_make_ctrl): separator 255 takes a slot, 230 is a warp,
    monster or object record."""
    return bytes([sep, image | muki << 6, kind << 4 | move, x, y, w, h, spd, hp, flg2, flg_lo, flg_hi, 0, 0, eve]) + cond


def warp_record(x, y, w, h, dest_x, dest_y, muki, dest_map, name=0, bit=0):
    """A script warp (worp_make_ctrl): kind 13, destination in 20-unit steps, map = field * 4 + place;
    bit lists the destination on the world map (district bit = field) once flag 64 is set."""
    return bytes([230, 0, 13 << 4, x, y, w, h, dest_x, dest_y, muki, dest_map, 1, 1, name, bit])


# ---------------------------------------------------------------- maps
class Map:
    """One field map in 10-unit cells, with a wall border two cells deep."""

    def __init__(self, w, h):
        self.w, self.h = w, h
        self.tile = [[0] * w for _ in range(h)]
        self.wall = [[0] * w for _ in range(h)]
        self.enemy = [[-1] * w for _ in range(h)]
        for y in range(h):
            for x in range(w):
                if x < 2 or y < 2 or x >= w - 2 or y >= h - 2:
                    self.tile[y][x] = 1
                    self.wall[y][x] = 1
        self.stops = []
        self.warps = []

    def pt(self):
        return (bytes([self.w, self.h]) + bytes(t for row in self.tile for t in row)
                + bytes(a for row in self.wall for a in row))

    def em(self):
        return bytes([self.w, self.h]) + bytes(e & 0xff for row in self.enemy for e in row)

    def ex(self):
        return bytes([self.w, self.h]) + bytes([63] * (self.w * self.h))

    def st(self):
        return bytes([len(self.stops)]) + b"".join(struct.pack("<4H", *s) for s in self.stops)

    def wp(self):
        # x, y (cells), facing, width and height (20-unit steps, the width stored doubled),
        # destination x, y (cells), unused, centring width (doubled) and height.
        return bytes([len(self.warps)]) + b"".join(
            bytes([x, y, muki, w * 2, h, dx, dy, 0, 2, 1]) for (x, y, muki, w, h, dx, dy) in self.warps)


# ---------------------------------------------------------------- the world
# Positions in scripts are 20-unit steps (two map cells); a map's walls are its outer step.
# mstr_000 is loaded in front of every field's script; its first label is where a map's script
# starts, and it hands on to label 16, each field script's entry. Labels 0..15 are mstr_000's.
ENTRY, WORK = 16, 17


def common_script():
    s = Script()
    s.label(0)
    s.jump(ENTRY)
    return s.b


def field_script(characters, events, handlers, entry=lambda s: None):
    """A field's script: on entering, the character and event tables are set, the field is
    uncovered (flag 59) and entry runs; then each frame it waits for an event (scr_hensu[3], the
    action of the event table entry that matched) and runs its handler, which ends at label 22."""
    s = Script()
    s.label(ENTRY)
    s.table_addr(1, WORK, 20)
    s.table_addr(15, WORK, 21)
    s.set_flag(59, 0)
    entry(s)
    s.set_var(0, 0)
    s.end_frame()
    s.label(18)
    s.if_var(3, "!=", 0, 19)
    s.end_frame()
    s.jump(18)
    s.label(19)
    for action, label, _ in handlers:
        s.if_var(3, "==", action, label)
    s.jump(22)
    s.label(22)
    s.set_var(3, 0)
    s.set_flag(36, 0)
    s.set_var(0, 0)
    s.end_frame()
    s.jump(18)
    for _, label, body in handlers:
        s.label(label)
        body(s)
    s.label(WORK)
    s.raw(b"\0\0")
    s.label(20)
    s.raw(b"".join(characters) + b"\xfe")
    s.label(21)
    s.raw(b"".join(bytes([255, action, 237, chr_slot]) for action, chr_slot in events) + b"\xfe")
    return s.b


ACT_WARP, ACT_TALK, ACT_WORLD_MAP = 15, 20, 21
WARP_ACTOR = 1		# the character slot that a warp the hero stands on is handed to


def do_warp(s):
    s.warp()
    s.jump(22)


def field1():
    m = Map(48, 32)
    m.stops = [(0, 0, 240, 320), (240, 0, 480, 320)]
    m.warps = [(40, 26, 3, 1, 1, 36, 6)]		# a step at cell (40,26) leads to cell (36,6), facing down
    for y in range(2, 30):
        for x in range(2, 12):
            m.enemy[y][x] = 0
    chars = [
        character(255, 1, 3, 0, 0, 14, 12),			# slot 0: the hero
        character(255, 0, 3, 9, 0, 0, 0),			# slot 1: the warp actor
        character(255, 3, 3, 8, 0, 14, 8),			# slot 2: a person
        warp_record(20, 9, 1, 1, 5, 3, 3, 2 * 4, bit=2),	# to field 2
    ]

    def entry(s):
        s.set_flag(64, 1)		# warps list their destinations on the world map
        s.set_flag(85, 1)		# keys 1 and 3 open the world map

    def talk(s):
        s.message(40)
        s.jump(22)

    def messages(s):
        s.label(40)
        s.text("こんにちは。")
    script = field_script(chars, [(ACT_WARP, WARP_ACTOR), (ACT_TALK, 2)],
                          [(ACT_WARP, 30, do_warp), (ACT_TALK, 31, talk)], entry)
    s = Script()
    messages(s)
    return m, script + s.b


def field2():
    m = Map(40, 30)
    m.stops = [(0, 0, 400, 300)]
    chars = [
        character(255, 1, 3, 0, 0, 5, 5),
        character(255, 0, 3, 9, 0, 0, 0),
        warp_record(3, 1, 1, 1, 14, 9, 3, 1 * 4, bit=1),	# back to field 1
        character(255, 4, 3, 8, 0, 9, 7),			# slot 2: a guide, who opens the world map
    ]

    def world_map(s):
        s.set_var(83, 1)
        s.jump(22)
    return m, field_script(chars, [(ACT_WARP, WARP_ACTOR), (ACT_WORLD_MAP, 2)],
                           [(ACT_WARP, 30, do_warp), (ACT_WORLD_MAP, 31, world_map)])


def main():
    maps = [field1(), field2()]
    write("mstr_000", common_script())
    for i, (m, script) in enumerate(maps):
        write("mstr_%03d" % (i + 2), script)		# field f reads mstr_(f + 1)
        write("map_%03d" % i, png(320, 320))		# tile sheet of 20x20 tiles (map_png_tbl)
        write("set_%03d" % (204 + i), png(m.w * 2, m.h * 2))	# mini map, 2 pixels a cell
    for name, part in (("map_pt.bin", Map.pt), ("map_em.bin", Map.em), ("map_ex.bin", Map.ex),
                       ("map_st.bin", Map.st), ("map_wp.bin", Map.wp)):
        write(name, dataset([part(m) for m, _ in maps]))
    # Field characters: the character sheet (40x40 cells, 16 a row, rows 0..38), the object sheet
    # and the field-object pictures.
    write("set_160", png(640, 1560))
    write("set_172", png(256, 256))
    write("set_173", png(640, 40))
    write("set_174", png(256, 256))
    # The world map: its picture and the side frames.
    write("set_183", png(1136, 640))
    write("set_203", png(1136, 640))
    write("set_188", png(480, 640))


if __name__ == "__main__":
    main()
