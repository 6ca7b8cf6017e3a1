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
# starts, and it hands on to label 16, each field script's entry. Labels 0..15 are mstr_000's;
# a field script's own labels run from 16 to 199.
ENTRY, WORK, LOOP, EVENT, END, CHARS, EVENTS = 16, 17, 18, 19, 22, 20, 21
ACT_WARP = 15		# actions below 50 other than this one have meanings in the engine


def common_script():
    s = Script()
    s.label(0)
    s.jump(ENTRY)
    return s.b


class Field:
    """One field: its map, and its script with the character table (slot 0 the hero, slot 1 the
    warp actor that a warp the hero stands on is handed to), the event table and the handlers.

    On entering, the script sets the character and event tables, uncovers the field (flag 59)
    and runs the entry code; then each frame it waits for an event (scr_hensu[3], the action of
    the event table entry that matched) and runs its handler, which ends at label END, where the
    event is cleared."""

    def __init__(self, num, m, hero_x, hero_y):
        self.num, self.map = num, m
        self.chars = [character(255, 1, 3, 0, 0, hero_x, hero_y), character(255, 0, 3, 9, 0, 0, 0)]
        self.records = []
        self.events = [(ACT_WARP, 1)]
        self.handlers = [(ACT_WARP, lambda s: s.warp())]
        self.entries = []
        self.texts = []
        self.next_label, self.next_action = 30, 50

    def new_label(self):
        self.next_label += 1
        assert self.next_label < 200
        return self.next_label - 1

    def person(self, image, x, y, handler, muki=3, kind=8, **kw):
        """A character that the hero talks to (kind 8), whose event runs handler(script);
        returns its slot."""
        self.chars.append(character(255, image, muki, kind, 0, x, y, **kw))
        self.event(len(self.chars) - 1, handler)
        return len(self.chars) - 1

    def event(self, slot, handler):
        """An event of character slot, run by handler(script); returns its action."""
        action = self.next_action
        self.next_action += 1
        self.events.append((action, slot))
        self.handlers.append((action, handler))
        return action

    def message(self, text):
        """A message; returns its label."""
        label = self.new_label()
        self.texts.append((label, text))
        return label

    def script(self):
        s = Script()
        s.label(ENTRY)
        s.table_addr(1, WORK, CHARS)
        s.table_addr(15, WORK, EVENTS)
        s.set_flag(59, 0)
        for entry in self.entries:
            entry(s)
        s.set_var(0, 0)
        s.end_frame()
        s.label(LOOP)
        s.if_var(3, "!=", 0, EVENT)
        s.end_frame()
        s.jump(LOOP)
        s.label(EVENT)
        labels = []
        for action, _ in self.handlers:
            labels.append(self.new_label())
            s.if_var(3, "==", action, labels[-1])
        s.jump(END)
        s.label(END)
        s.set_var(3, 0)
        s.set_flag(36, 0)
        s.set_var(0, 0)
        s.end_frame()
        s.jump(LOOP)
        for label, (_, handler) in zip(labels, self.handlers):
            s.label(label)
            handler(s)
            s.jump(END)
        s.label(WORK)
        s.raw(b"\0\0")
        s.label(CHARS)
        s.raw(b"".join(self.chars + self.records) + b"\xfe")
        s.label(EVENTS)
        s.raw(b"".join(bytes([255, action, 237, slot]) for action, slot in self.events) + b"\xfe")
        for label, text in self.texts:
            s.label(label)
            s.text(text)
        s.label(199)		# the last message ends at a label
        return s.b


def field_world():
    """The two fields, their warps, the world map and a person to talk to."""
    m1 = Map(48, 32)
    m1.stops = [(0, 0, 240, 320), (240, 0, 480, 320)]
    m1.warps = [(40, 26, 3, 1, 1, 36, 6)]		# a step at cell (40,26) leads to cell (36,6), facing down
    for y in range(2, 30):
        for x in range(2, 12):
            m1.enemy[y][x] = 0			# the encounter area: steps 1..5 across
    f1 = Field(1, m1, 14, 12)
    f1.records.append(warp_record(20, 9, 1, 1, 5, 3, 3, 2 * 4, bit=2))	# to field 2

    def entry(s):
        s.set_flag(64, 1)		# warps list their destinations on the world map
        s.set_flag(85, 1)		# keys 1 and 3 open the world map
    f1.entries.append(entry)
    hello = f1.message("こんにちは。")
    f1.person(3, 14, 8, lambda s: s.message(hello))

    m2 = Map(40, 30)
    m2.stops = [(0, 0, 400, 300)]
    f2 = Field(2, m2, 5, 5)
    f2.records.append(warp_record(3, 1, 1, 1, 14, 9, 3, 1 * 4, bit=1))	# back to field 1
    f2.person(4, 9, 7, lambda s: s.set_var(83, 1))		# a guide, who opens the world map
    return f1, f2


def event_world(f1, f2):
    """Talking, treasure, map events and the message games."""


def battle_world(f1, f2):
    """Event battles: three persons on field 1's bottom row. \\G(G=kind,P=group,F=background) in a
    message starts the battle (msg_game_set); G=0 is lost to the game-over menu, G=2 may be lost and
    the script goes on, with scr_flg[38] 1 if it was won."""
    boss = f1.message("ここは　とおさん！\\G(G=0,P=62,F=31)")
    f1.person(5, 8, 14, lambda s: s.message(boss), muki=0)
    for x, group in ((10, 60), (12, 63)):
        f1.person(5, x, 14, event_battle(f1, group), muki=0)


def event_battle(f, group):
    """A handler: a G=2 battle with the group, then a message that tells the result."""
    fight = f.message("うでだめしだ！\\G(G=2,P=%d,F=32)" % group)
    won, lost = f.message("まいった！"), f.message("まだまだだな。")

    def handler(s):
        after = f.new_label()
        s.message(fight)
        s.if_flag(38, 1, after)
        s.message(lost)
        s.jump(END)
        s.label(after)
        s.message(won)
    return handler


def story_world(f1, f2):
    """The review request and the ending."""


def item_world(f1, f2):
    """The treasure box and the shop."""


def item_data():
    """Items, skills and their texts; the pictures of the help screen."""


# Monster stats (set_191), as mosnter_set reads them into monster_dat_tbl columns 5..19: HP, SP,
# attack, defence, magic, magic defence, agility, element, experience, gold, common drop, rare drop
# (-1 none), AI row (btl_mon_thk_tbl), skill set (monster_skill_tbl_set row + 1, 0 none), flags.
MONSTER_COLUMNS = 15
MONSTERS = {
    # The encounter area's group 0 (monsters 30, 100, 70).
    30: (20, 0, 12, 5, 5, 5, 8, 0, 6, 10, 0, -1, 0, 0, 0),
    100: (24, 20, 14, 6, 5, 5, 9, 0, 8, 12, 0, -1, 1, 102, 0),
    70: (28, 20, 15, 7, 5, 5, 10, 0, 10, 15, 0, -1, 2, 102, 0),
    # The event battles: group 62 (monster 208) the G=0 battle, group 60 (205, 206) the G=2 battle
    # that beats the party, group 63 (210, 210, 209) the G=2 battle that the party wins.
    208: (900, 100, 300, 50, 50, 50, 30, 0, 100, 100, -1, -1, 21, 209, 0),
    205: (600, 0, 200, 40, 40, 40, 25, 0, 50, 50, -1, -1, 0, 0, 0),
    206: (600, 0, 200, 40, 40, 40, 25, 0, 50, 50, -1, -1, 0, 0, 0),
    210: (10, 0, 10, 4, 5, 5, 6, 0, 8, 10, 0, -1, 0, 0, 0),
    209: (12, 0, 11, 4, 5, 5, 7, 0, 10, 12, 0, -1, 0, 0, 0),
}


def monster_stats():
    """set_191: the count and the columns a monster, then each monster's columns (s16 LE)."""
    count = 221		# the rows of mosnter_set's own table
    rows = [MONSTERS.get(m, (0,) * MONSTER_COLUMNS) for m in range(count)]
    assert all(len(r) == MONSTER_COLUMNS for r in rows)
    return struct.pack("<HH", count, MONSTER_COLUMNS) + b"".join(struct.pack("<15h", *r) for r in rows)


def battle_data():
    """Monsters and the battle pictures."""
    write("set_191", monster_stats())
    # Backgrounds 30..39 (btl_bg_set): 320 wide, tiled across the battle view (450 high).
    for n in range(220, 230):
        write("set_%03d" % n, png(320, 450))
    write("set_194", png(256, 256))		# the monsters' weapons (mon_buki_ptn)
    write("set_181", png(512, 512))		# the skill effects (mahou00_ptn)
    # Monster pictures set_240 + image (monster_dat_tbl column 0, low byte); a high byte n picks
    # the variant set_2xx_n.
    for name in ("set_240", "set_243", "set_245", "set_246", "set_249", "set_249_1", "set_249_2"):
        write(name, png(128, 128))


def main():
    fields = field_world()
    event_world(*fields)
    battle_world(*fields)
    story_world(*fields)
    item_world(*fields)
    item_data()
    battle_data()
    write("mstr_000", common_script())
    for i, f in enumerate(fields):
        write("mstr_%03d" % (f.num + 1), f.script())		# field f reads mstr_(f + 1)
        write("map_%03d" % i, png(320, 320))		# tile sheet of 20x20 tiles (map_png_tbl)
        write("set_%03d" % (203 + f.num), png(f.map.w * 2, f.map.h * 2))	# mini map, 2 pixels a cell
    for name, part in (("map_pt.bin", Map.pt), ("map_em.bin", Map.em), ("map_ex.bin", Map.ex),
                       ("map_st.bin", Map.st), ("map_wp.bin", Map.wp)):
        write(name, dataset([part(f.map) for f in fields]))
    # Field characters: the character sheet (40x40 cells, 16 a row, rows 0..38), the object sheet
    # and the field-object pictures.
    write("set_160", png(640, 1560))
    write("set_172", png(256, 256))
    write("set_173", png(640, 40))
    write("set_174", png(256, 256))
    # The party's battle pictures, which the shop and the formation screen show too.
    write("set_201", png(512, 512))
    write("set_202", png(512, 512))
    # The help pictures (patterns 747..782), which the title and the menu's help show.
    write("set_192", png(512, 512))
    # The world map: its picture and the side frames.
    write("set_183", png(1136, 640))
    write("set_203", png(1136, 640))
    write("set_188", png(480, 640))


if __name__ == "__main__":
    main()
