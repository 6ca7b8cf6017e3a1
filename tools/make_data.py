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
    def find_message(self, start, work): self.op(22, L(start), L(work))
    def warp(self): self.op(33, 0)
    def bgm(self, n): self.op(43, n)
    def if_work(self, cmp, a, b, l): self.op({"==": 9, "!=": 10, "<": 11, ">": 12, "<=": 13, ">=": 14}[cmp], a, b, L(l))
    def set_work(self, work, v): self.op(21, L(work), v)
    def work_add(self, work, n): self.op(15, L(work), n)
    def work_div(self, work, n): self.op(18, L(work), n)
    def work_mod(self, work, n): self.op(19, L(work), n)
    def var_to_work(self, work, i): self.op(28, L(work), i)
    def item(self, item, mode, count): self.op(36, item, mode, count)	# mode 1 gives, 0 takes
    def treasure(self, work): self.op(39, L(work))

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
    name is the destination's map name (map_str) + 1; bit lists the destination on the world map
    (district bit = field) once flag 64 is set."""
    return bytes([230, 0, 13 << 4, x, y, w, h, dest_x, dest_y, muki, dest_map, 1, 1, name, bit])


# ---------------------------------------------------------------- maps
class Map:
    """One field map in 10-unit cells, with a wall border two cells deep. The floor is tile 1 and
    the wall tile 2: tile 0 is a floor that hurts (atrWlk, talveliaCanvas.UnityLifecycle.cs ArrayDataInit)."""

    def __init__(self, w, h):
        self.w, self.h = w, h
        self.tile = [[1] * w for _ in range(h)]
        self.wall = [[0] * w for _ in range(h)]
        self.enemy = [[-1] * w for _ in range(h)]
        for y in range(h):
            for x in range(w):
                if x < 2 or y < 2 or x >= w - 2 or y >= h - 2:
                    self.tile[y][x] = 2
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
ENTRY, WORK, LOOP, EVENT, END, CHARS, EVENTS, WORK2, MESSAGES = 16, 17, 18, 19, 22, 20, 21, 23, 24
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
        self.events = [(ACT_WARP, 1, b"")]
        self.handlers = [(ACT_WARP, lambda s: s.warp())]
        self.entries = []
        self.texts = []
        self.numbered = []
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

    def event(self, slot, handler, action=None, cond=b""):
        """An event of character slot, run by handler(script), with the conditions cond after
        the slot's (236 and its bytes give makParDat); returns its action."""
        if action is None:
            action = self.next_action
            self.next_action += 1
        self.events.append((action, slot, cond))
        self.handlers.append((action, handler))
        return action

    def numbered_message(self, num, text):
        """A message found by its number (chk_scr_msg): numbered messages stand together after
        the label that scr_hensu[240] points at, since the search stops at a label."""
        self.numbered.append("\\%d\n%s" % (num, text))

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
        s.table_addr(240, WORK, MESSAGES)		# where message numbers are searched from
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
        s.label(WORK2)
        s.raw(b"\0\0")
        s.label(CHARS)
        s.raw(b"".join(self.chars + self.records) + b"\xfe")
        s.label(EVENTS)
        s.raw(b"".join(bytes([255, action, 237, slot]) + cond for action, slot, cond in self.events) + b"\xfe")
        s.label(MESSAGES)
        for text in self.numbered:
            s.text(text)
        for label, text in self.texts:
            s.label(label)
            s.text(text)
        s.label(199)		# the last message ends at a label
        return s.b


def field_world():
    """The two fields, their warps and the world map."""
    m1 = Map(48, 32)
    m1.stops = [(0, 0, 240, 320), (240, 0, 480, 320)]
    m1.warps = [(40, 26, 3, 1, 1, 36, 6)]		# a step at cell (40,26) leads to cell (36,6), facing down
    for y in range(2, 30):
        for x in range(2, 12):
            m1.enemy[y][x] = 0			# the encounter area: steps 1..5 across
    f1 = Field(1, m1, 14, 12)
    f1.records.append(warp_record(20, 9, 1, 1, 5, 3, 3, 2 * 4, name=2 + 1, bit=2))	# to field 2

    def entry(s):
        s.set_flag(64, 1)		# warps list their destinations on the world map
        s.set_flag(85, 1)		# keys 1 and 3 open the world map
        # This world's story begins past the goddess's part: megami_chk names member 0 the goddess
        # while the story's progress, scr_hensu[20], is 9 or less.
        s.set_var(20, 10)
    f1.entries.append(entry)

    m2 = Map(40, 30)
    m2.stops = [(0, 0, 400, 300)]
    f2 = Field(2, m2, 5, 5)
    f2.records.append(warp_record(3, 1, 1, 1, 14, 9, 3, 1 * 4, name=1 + 1, bit=1))	# back to field 1
    f2.person(4, 9, 7, lambda s: s.set_var(83, 1))		# a guide, who opens the world map
    return f1, f2


def clear_field():
    """Field 15, where a clear save goes on (CLRSAV puts the hero at (1620,1620), step (81,81)): a
    plain square with the way back to field 1 beside the arrival, and no world map."""
    f = Field(15, Map(168, 168), 81, 81)
    f.records.append(warp_record(81, 79, 1, 1, 14, 9, 3, 1 * 4, name=1 + 1, bit=1))	# to field 1
    f.entries.append(lambda s: s.set_flag(85, 0))
    return f


def event_world(f1, f2):
    """Talking, map events and the message games. Speakers are named by %Nnn% (chr_name_tbl)."""
    # Roy asks a question; the answer "not yet" sets flag 110, and his next talk is another.
    # A page of choices starts with them: the page is shown in full only once its first line's
    # choice mark is drawn (code_drawString).
    ask = f1.message("%N04%やあ、旅のひと。\nこの町は海の上にあるんだ。\\K"
                     "北の塔には、もう行ったかい？\\K%@%まだだよ%@%\n%@%行ったよ%@%\\M2\\U"
                     "\\4000\n%N04%それなら、いつか行ってみるといい。\\E"
                     "\\4001\n%N04%おお、それはすごい！")
    later = f1.message("%N04%北の塔は、町の北のはずれにあるよ。")

    def roy(s):
        asked, told = f1.new_label(), f1.new_label()
        s.if_flag(110, 1, told)
        s.message(ask)
        s.if_var(4, "==", 0, asked)
        s.jump(END)
        s.label(asked)
        s.set_flag(110, 1)
        s.jump(END)
        s.label(told)
        s.message(later)
    f1.person(3, 14, 8, roy)

    # A map event: stepping on the lookout runs event 0 of field 1 (eve_field_map_tbl), whose
    # message is numbered 10000 + 0, once.
    f1.numbered_message(10000, "ここは見晴らし台。\n遠くに北の塔が見える。")

    def map_event(s):
        s.var_to_work(WORK2, 248)
        s.find_message(MESSAGES, WORK2)
        s.set_var(248, 0)		# the event has run: flag 230 + its number
    f1.chars.append(character(255, 0, 3, 2, 0, 9, 3))
    f1.event(len(f1.chars) - 1, map_event, 22)

    # An old man gives the old key (item 190) once; the gatekeeper asks for it (G=3, the item
    # check: scr_hensu[97] is the asked item chosen, 98 another, 99 none) and takes it.
    give = f1.message("%N05%この古い鍵をあげよう。\n門番が探していたものじゃ。")
    given = f1.message("%N05%鍵は門番にわたしておくれ。")

    def old_man(s):
        done = f1.new_label()
        s.if_flag(111, 1, done)
        s.item(190, 1, 1)
        s.set_flag(111, 1)
        s.message(give)
        s.jump(END)
        s.label(done)
        s.message(given)
    f1.person(5, 8, 6, old_man)
    ask_key = f1.message("%N06%古い鍵を持っていないか？\\K\\G(G=3,EVE=0)\\E")
    thanks = f1.message("%N06%おお、これだ！ありがとう。")
    wrong = f1.message("%N06%それではないな。")
    never = f1.message("%N06%そうか……。")
    opened = f1.message("%N06%門は開いている。通るがいい。")

    def gatekeeper(s):
        took, other, done = f1.new_label(), f1.new_label(), f1.new_label()
        s.if_flag(112, 1, done)
        s.message(ask_key)
        s.if_var(97, "==", 0, took)
        s.if_var(97, "==", 98, other)
        s.message(never)
        s.jump(END)
        s.label(took)
        s.item(190, 0, 1)
        s.set_flag(112, 1)
        s.message(thanks)
        s.jump(END)
        s.label(other)
        s.message(wrong)
        s.jump(END)
        s.label(done)
        s.message(opened)
    f1.person(6, 10, 6, gatekeeper)

    # The name giver renames the hero (G=4 for character 0) and calls him by the new name (%n05:
    # name 0, at most 5 letters).
    rename = f1.message("%N07%名前を変えてみるかい？\\K\\G(G=4,P=0)\\K%N07%よろしく、%n05%！")
    f1.person(7, 12, 6, lambda s: s.message(rename))

    # The sentry asks for the password (G=9: a name entered blank, checked against
    # scr_password_tbl; scr_hensu[97] is 0 when it matches).
    password = f1.message("%N10%合言葉を言え。\\K\\G(G=9,P=0)\\E")
    right = f1.message("%N10%よし、通れ。")
    wrong_word = f1.message("%N10%ちがうな。")

    def sentry(s):
        ok = f1.new_label()
        s.message(password)
        s.if_var(97, "==", 0, ok)
        s.message(wrong_word)
        s.jump(END)
        s.label(ok)
        s.set_flag(113, 1)
        s.message(right)
    f1.person(10, 14, 4, sentry)

    # Mio (party member 3) joins (the message command CON) and leaves the map: her character
    # stands only while flag 114 is clear (condition 252).
    join = f1.message("%N03%わたしもいっしょに行くわ！%c(CON=3)%")

    def mio(s):
        s.message(join)
        s.set_flag(114, 1)
    f1.person(5, 10, 4, mio, cond=bytes([252, 114]))

    # Entered, the arena fights its first group (flag 94 marks the arena's battle until it ends);
    # a win gives the prizes, counts in scr_hensu[722] and opens the next level (flag 120).
    entry = f1.message("%N08%闘技場へようこそ。\\K\\G(G=5)\\E")
    fight = f1.message("%N08%最初の相手は%n55%チームだ。健闘を祈る！\\K\\G(G=2,P=63,F=32)\\E")
    prize = f1.message("%N08%勝者に景品のやくそうとまほうの水をどうぞ！")
    beaten = f1.message("%N08%また挑戦してくれ。")
    bye = f1.message("%N08%またどうぞ。")

    def arena(s):
        no, won = f1.new_label(), f1.new_label()
        s.message(entry)
        s.if_var(18, "==", 99, no)
        s.message(fight)
        s.set_flag(94, 0)
        s.if_flag(38, 1, won)
        s.message(beaten)
        s.jump(END)
        s.label(won)
        s.item(0, 1, 1)
        s.item(1, 1, 1)
        s.var_to_work(WORK, 722)
        s.work_add(WORK, 1)
        s.set_var(722, L(WORK))
        s.set_flag(120, 1)
        s.message(prize)
        s.jump(END)
        s.label(no)
        s.message(bye)
    f1.person(8, 16, 6, arena)

    # The dojo (G=7) ends with its choice, the member in scr_hensu[97]; 99 when the player leaves.
    dojo = f1.message("%N09%道場へようこそ。誰が稽古をするかね？\\K\\G(G=7)\\E")
    train = f1.message("%N09%よし、しっかり励むのじゃ。")
    later_dojo = f1.message("%N09%また来なさい。")

    def master(s):
        no = f1.new_label()
        s.message(dojo)
        s.if_var(97, "==", 99, no)
        s.message(train)
        s.jump(END)
        s.label(no)
        s.message(later_dojo)
    f1.person(9, 6, 6, master)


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
    """The review request and the ending, on field 2. The field asks for a review on the first
    field frame with flag 142 set, over whatever is open, so the flag is set once the talk's
    message is closed. The last talk copies the game into the clear save (CLRSAV, in its
    message), then variable 6 = 10 starts the credits."""
    thanks = f2.message("ここまで遊んでくれて、ありがとう。")

    def review(s):
        s.message(thanks)
        s.set_flag(142, 1)
    f2.person(5, 12, 10, review)
    farewell = f2.message("旅はここでおわりだ。\nまた会おう。%c(CLRSAV=1)%")

    def ending(s):
        s.message(farewell)
        s.set_var(6, 10)
    f2.person(6, 16, 10, ending)


# Item groups as op 39 and the message codes number them (item_base_tbl): consumables from 0,
# weapons from 50, armour from 110, accessories from 137, key items from 190.
ITEM_BASE = (0, 50, 110, 137, 190)
TBOX_BITS = 32		# the opened-box bits of a field, scr_hensu[506 + field * 2] and the next word


def treasure(f, image, x, y, kind, no, count, got, empty):
    """A treasure box: op 39 opens it (its contents, kind, number in the kind and count, reach
    makParDat through condition 236 of its event) and op 36 puts the item in the bag. The box's
    opened bit is its character slot (tboxIdx is 0), which the handler reads back to say it is
    empty once opened."""
    slot = len(f.chars)
    assert slot < TBOX_BITS, slot
    word, bit = 506 + f.num * 2 + slot // 16, slot % 16

    def handler(s):
        opened = f.new_label()
        if 0xfc <= (word & 0xff) <= 0xfe:	# not a literal word (508, field 1's): set in two steps
            s.set_work(WORK, word - 3)
            s.work_add(WORK, 3)
        else:
            s.set_work(WORK, word)
        s.var_to_work(WORK, L(WORK))
        s.work_div(WORK, 1 << bit)
        s.work_mod(WORK, 2)
        s.if_work("!=", L(WORK), 0, opened)
        s.treasure(WORK)
        s.item(L(WORK), 1, count)
        s.message(got)
        s.jump(END)
        s.label(opened)
        s.message(empty)
    f.chars.append(character(255, image, 3, 8, 0, x, y))
    f.event(slot, handler, cond=bytes([236, kind, no, count]))


def shop(f, image, x, y, goods, hello):
    """A shopkeeper: the message game G=1 (msg_game_ctrl) lists shop 0's goods of scr_hensu[244]
    (0 consumables, 1 equipment); its condition 236 gives the shop number that switching between
    buying and selling reads from makParDat. Flag 87 holds off the message history while the shop
    is open, whose key (S) would take the shop's key to switch to selling."""
    def handler(s):
        s.set_var(244, goods)
        s.set_flag(87, 1)
        s.message(hello)
        s.set_flag(87, 0)
    f.chars.append(character(255, image, 3, 8, 0, x, y))
    f.event(len(f.chars) - 1, handler, cond=bytes([236, 0]))


def item_world(f1, f2):
    """The treasure box and the shops."""
    treasure(f1, 38, 18, 6, 3, 137 - ITEM_BASE[3], 1,
             f1.message("宝箱をあけた。\n%w0%を手に入れた！"), f1.message("宝箱はからっぽだ。"))
    shop(f1, 5, 18, 4, 0, f1.message("道具屋です。\\G(G=1,P=1)"))
    # (20,4) is on the walk of FieldTests from the map's warp down to the warp to field 2.
    shop(f1, 6, 19, 4, 1, f1.message("武器と防具の店です。\\G(G=1,P=1)"))


# The items of this world: name, description, price (-1 not for sale), in shop 0, item_dat_tbl
# row (attributes: 0x10 used in the field, 0x80 in battle, 1 weapon, 2 armour, 4 accessory; kind;
# type: 1 heals by get_item_heal, 15 cures; the members who may equip it, a bit each), and the
# percent bonuses of equipment (max HP, max SP, attack, defence, and four more).
ITEMS = {
    0: ("やくそう", "仲間ひとりのＨＰを５０回復する。", 10, True, (0x90, 0, 1, 0), None),
    1: ("まほうの水", "仲間ひとりのＳＰを２０回復する。", 20, True, (0x90, 0, 1, 0), None),
    2: ("どくけし草", "毒やまひなどの状態異常を治す。", 8, True, (0x90, 0, 15, 0), None),
    3: ("いやしの香", "仲間全員のＨＰを５０回復する。", 60, True, (0x90, 0, 1, 0), None),
    50: ("銅の剣", "攻撃力が８上がる剣。", 50, True, (1, 0, 0, 0b0011), None),
    110: ("かわのよろい", "防御力が６上がり、ＨＰの最大値が１割ふえる。", 40, True, (2, 0, 0, 0b1111),
          (10, 0, 0, 0, 0, 0, 0, 0)),
    137: ("星の指輪", "ＳＰの最大値が１割ふえる指輪。ガイとミオが着けられる。", 100, False, (4, 0, 0, 0b1100),
          (0, 10, 0, 0, 0, 0, 0, 0)),
    190: ("古びた鍵", "どこかの扉をあける古い鍵。", -1, False, (0, 0, 0, 0), None),
}

# The skills this world's members can have (skill_data_tbl rows): the first skill of each member,
# which ini_ply_data gives at the start, and the hero's skills learned by level (rows 0..15; rows
# 16..19 need level 999). Row 60 is of type 9, which heals in the field; the others are used in
# battle.
BATTLE_SKILL = "戦いで使う技。"
SKILLS = {
    0: "はやぶさ斬り", 1: "すいとり", 2: "まわし斬り", 3: "ゆうき斬り", 4: "しんくう波", 5: "れっぷう波",
    6: "はりの雨", 7: "ためる", 8: "むしの知らせ", 9: "みなもと斬り", 10: "ちょうはつ", 11: "かまいたち",
    12: "あらし突き", 13: "ばくれつ拳", 14: "さばきの剣", 15: "ばくえん剣",
    20: "かぜの一撃", 40: "ほのおの弾", 60: ("いやしの歌", "仲間ひとりのＨＰを回復する。"),
}


def text_lines(lines):
    return sjis("".join(line + "\n" for line in lines))


def item_data():
    """Items, skills and their texts: item.bin as item_parameter_set and item_dat_set read it,
    item_nam.bin and skill_nam.bin (names, then two description lines each; text_tbl_get leaves
    the rest of a table empty)."""
    shop = [0] * 190
    price = [-1] * 360
    dat = [(0, 0, 0, 0)] * 360
    bonus = [(0,) * 8] * 140
    names, lines = [""] * 360, [""] * 720
    for i, (name, line, cost, sold, row, up) in ITEMS.items():
        names[i], lines[i * 2], price[i], dat[i] = name, line, cost, row
        if sold:
            shop[i] = 1			# bit 0: shop 0
        if up:
            bonus[i - 50] = up
    write("item.bin", dataset([
        struct.pack("<190h", *shop),
        struct.pack("<360i", *price),
        bytes(52 * 2 * 2),		# the guild's goods (shop_menu_make 7): none
        b"".join(struct.pack("<8h", *r) for r in bonus),
        b"".join(struct.pack("<4h", *r) for r in dat),
    ]))
    write("item_nam.bin", dataset([text_lines(names), text_lines(lines)]))
    names, lines = [""] * (max(SKILLS) + 1), [""] * ((max(SKILLS) + 1) * 2)
    for i, name in SKILLS.items():
        names[i], lines[i * 2] = name if isinstance(name, tuple) else (name, BATTLE_SKILL)
    write("skill_nam.bin", dataset([text_lines(names), text_lines(lines)]))


# Monster stats (set_191), as monster_set reads them into monster_dat_tbl columns 5..19: HP, SP,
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
    count = 221		# the rows of monster_set's own table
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
    fields += (clear_field(),)
    write("mstr_000", common_script())
    for i, f in enumerate(fields):
        write("mstr_%03d" % (f.num + 1), f.script())		# field f reads mstr_(f + 1)
        write("set_%03d" % (204 + i), png(f.map.w * 2, f.map.h * 2))	# mini map, 2 pixels a cell
    for i in range(2):
        write("map_%03d" % i, png(320, 320))		# tile sheets of 20x20 tiles (map_png_tbl)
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
