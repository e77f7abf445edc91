#!/usr/bin/env python3
# Writes the blank image atlases under Images/ (run from this folder). An atlas's header pixels
# carry its rectangles as GLView.LoadAtlas reads them: pixel 0 red = count, then two pixels per
# rectangle, (x << 12 | y) and (w << 12 | h). The font atlas carries its metrics as
# GLView.LoadCharacters reads them. The rectangles are taken in the order of the enums that name
# them (src/Controls/*Theme.cs, GLView.cs), each given a plausible size; the body stays blank.
import os, re, struct, zlib

SRC = os.path.join(os.path.dirname(os.path.abspath(__file__)), '..', 'src', 'Controls')

def enum(path, name):
    text = open(path, encoding='utf-8-sig').read()
    body = re.search(r'enum\s+%s\s*\{(.*?)\}' % name, text, re.S).group(1)
    body = re.sub(r'//[^\n]*|/\*.*?\*/|\[[^\]]*\]', '', body, flags=re.S)
    names, value = {}, -1
    for item in filter(None, (i.strip() for i in body.split(','))):
        key, _, val = item.partition('=')
        value = int(val) if val.strip() else value + 1
        names[value] = key.strip()
    return [names[i] for i in range(max(names) + 1)]

def theme(file, name, prefix=''):
    return [prefix + n for n in enum(os.path.join(SRC, file), name)]

SPECIAL = [  # first match wins
    (r'^sym_', 40, 40), (r'^(dev|bicon)_', 64, 64), (r'_icon$|^progress_\d|irsignal|^mini_ir|sendingir', 48, 48),
    (r'^splashlogo$', 360, 120), (r'^nevos_logo$', 300, 90), (r'^tourtop$', 960, 40), (r'^wizard_top$', 8, 60),
    (r'^vol_bg_w$', 176, 440), (r'^vol_bg$', 126, 440),  # the dial (at x 38 / 13) and mute (y 364) inside
    (r'^(mini_drawer_bg|setup_miniremote_mask_up)$', 98, 300), (r'^vol_drawer_(top|bottom)$', 120, 40),
    (r'^vol_drawer_row$', 120, 60), (r'^devicelabel$', 160, 32), (r'shadow', 16, 16), (r'^volumedial', 100, 100),
    (r'^(audio|box|cd|dvd|tv|va|vcr|hvac|light|shades)\d?', 160, 120), (r'^peel_logo$', 120, 40),
    (r'^(PeanutShape|AtlasStyle|Rectangular\w*|miniremote)$', 98, 300), (r'^miniremote_arrow$', 24, 24),
    (r'^miniremote_', 98, 66), (r'^edit_portal$', 272, 272), (r'^edit_play$', 172, 24),
    (r'^edit_(volume|channel)$', 48, 120), (r'^edit_power$', 36, 36), (r'^vertical_devider$', 2, 60),
    (r'^(portal_placement|pairing|connected|portal|bv_brige)$', 240, 180), (r'^main_center_slide$', 240, 240),
    (r'^button_controlpagenav_slider', 80, 80), (r'^tran_slider_bar$', 360, 60), (r'^rocket_l', 80, 200),
    (r'^rocket_s', 80, 140), (r'^(button_tran_center|button_trans_slider|yellow|blue|red|green|[abcd])(_down)?$', 60, 60),
    (r'^tabbar', 200, 60), (r'^tabdivider$', 2, 60), (r'^(showitem|editbubbleover)$', 240, 80),
    (r'^(channelbutton|showitemchbutton)', 120, 60), (r'^timemarker$', 4, 40), (r'^currenttime$', 60, 40),
    (r'^changuidescrollhandle$', 20, 80), (r'^draghandle', 60, 20), (r'^line_seperator$', 4, 2),
    (r'^demo_ribbon$', 120, 120), (r'^(emptydevice|defaultcast)$', 128, 96), (r'^threedots$', 48, 16),
    (r'^(tutorial)', 960, 560), (r'^splash_(\d+)x(\d+)$', None, None),
]
FAMILY = [(r'^button_ir', 72), (r'^popup_title', 56), (r'^(popup|dropdown|background|graphic_box|select_accessory|list_border)', 24),
          (r'^(combo|textbox|pop_textbox|textarea|switch_bg)', 48), (r'^(guidestrip|guidetimeline)', 40),
          (r'^(button_|pop_|skip_button|power|input_|vol_sliding)', 60)]

def size(n):
    for pat, w, h in SPECIAL:
        m = re.search(pat, n)
        if m:
            return (int(m.group(1)), int(m.group(2))) if w is None else (w, h)
    h = next((h for pat, h in FAMILY if re.search(pat, n)), None)
    if h is None:
        return 48, 48                                   # icons and single images
    if 'tile' in n:
        return (24, 4) if re.search(r'(lt|rt|left|right)_tile', n) else (4, h)
    if re.search(r'(left|right|lt|rt)(up|down)?(_down|_h|_overt)?$|_(lt|rt|left|right)_', n):
        return 24, h                                    # end caps and corners
    return (3 * h if h >= 40 else h), h

def pack(names, width=0):
    sizes = [size(n) for n in names]
    width = width or max(512 if len(names) > 40 else 256, max(w for w, h in sizes))
    y0 = 1 + (2 * len(names) + 2) // width               # below the header pixels
    rects, x, y, row = [None] * len(names), 0, y0, 0
    for i in sorted(range(len(names)), key=lambda i: -sizes[i][1]):
        w, h = sizes[i]
        if x + w > width:
            x, y, row = 0, y + row + 1, 0
        rects[i] = (x, y, w, h)
        x, row = x + w + 1, max(row, h)
    return width, y + row, rects

def png(path, width, height, pixels, what=''):          # pixels: {(x, y): (r, g, b, a)}
    rows = [bytearray(1 + 4 * width) for _ in range(height)]
    for (x, y), p in pixels.items():
        rows[y][1 + 4 * x:5 + 4 * x] = bytes(p)
    chunk = lambda t, d: struct.pack('>I', len(d)) + t + d + struct.pack('>I', zlib.crc32(t + d))
    data = zlib.compress(b''.join(rows), 9)
    with open(path, 'wb') as f:
        f.write(b'\x89PNG\r\n\x1a\n' + chunk(b'IHDR', struct.pack('>IIBBBBB', width, height, 8, 6, 0, 0, 0))
                + chunk(b'IDAT', data) + chunk(b'IEND', b''))
    print('%-36s %4dx%-4d %6d bytes  %s' % (path, width, height, os.path.getsize(path), what))

def argb(v):
    return ((v >> 16) & 255, (v >> 8) & 255, v & 255, 255)

def atlas(name, names, width=0):
    width, height, rects = pack(names, width)
    px = {(0, 0): (len(names), 0, 0, 255)}
    for i, (x, y, w, h) in enumerate(rects):
        for k, v in enumerate(((x << 12) | y, (w << 12) | h)):
            p = 2 * (i + 1) + k
            px[(p % width, p // width)] = argb(v)
    png(os.path.join('Images', name + '.png'), width, height, px, '%d rectangles' % len(names))

# Helvetica advance widths (1/1000 em) of ' ' to '~'.
HELVETICA = [278, 278, 355, 556, 556, 889, 667, 191, 333, 333, 389, 584, 278, 333, 278, 278] + [556] * 10 + \
    [278, 278, 584, 584, 584, 556, 1015, 667, 667, 722, 722, 667, 611, 778, 722, 278, 500, 667, 556, 833, 722,
     778, 667, 778, 722, 667, 611, 722, 667, 944, 667, 667, 611, 278, 278, 278, 469, 556, 333, 556, 556, 500,
     556, 556, 278, 556, 556, 222, 222, 500, 222, 833, 556, 556, 556, 556, 333, 500, 278, 556, 500, 722, 500,
     500, 500, 334, 260, 334, 584]

def font(name, size, first=32, leading=0, trailing=1):
    height, width, row = round(size * 1.2), 256, 1       # one font, header on row 1, 256 wide: scale 1
    px = {(0, row): (size, first, first + len(HELVETICA) - 1, 255), (1, row): (height, leading, trailing, 255)}
    x, y = 0, row + 2
    for i, adv in enumerate(HELVETICA):
        w = max(1, round(adv * size / 1000))
        if x + w > width:
            x, y = 0, y + height + 1
        px[(2 + i, row)] = (x, y - row, w, 255)
        x += w + 1
    png(os.path.join('Images', name + '.png'), width, max(129, y + height + 1), px, 'font %d px' % size)

def mask(name, size, regions):                          # the portal's key groups, by colour
    px = {(x, y): c for (rx, ry, w, h, c) in regions for x in range(rx, rx + w) for y in range(ry, ry + h)}
    png(os.path.join('Images', name + '.png'), size, size, px, 'mask')

if __name__ == '__main__':
    os.makedirs('Images', exist_ok=True)
    glview = os.path.join(SRC, '..', '..', '..', 'com.fentetro.nevo.render', 'src', 'GLView.cs')
    atlas('loadingbg', [n for n in enum(glview, 'LoadingLogoResources')])
    atlas('resources', theme('NevoTheme.cs', 'ImageResource'), 1024)
    atlas('icons', theme('NevoTheme.cs', 'Icons'), 1024)
    atlas('epg', theme('NevoTheme.cs', 'Setup'), 1024)
    atlas('miniremote', theme('NevoTheme.cs', 'MiniRemote'))
    atlas('remotes', theme('RemoteTheme.cs', 'ImageResource'), 1024)
    # ButtonTheme (offset 24): Common 0-23, Colored 24-55, Symbol 56-88; NevoTheme.DeviceIcons at 89
    # (IconsIndexOffset), ButtonTheme.Icons at IconsIndexOffset + offset = 113.
    atlas('buttons', theme('ButtonTheme.cs', 'Common') + theme('ButtonTheme.cs', 'Colored')
          + theme('ButtonTheme.cs', 'Symbol', 'sym_') + theme('NevoTheme.cs', 'DeviceIcons', 'dev_')
          + theme('ButtonTheme.cs', 'Icons', 'bicon_'), 1024)
    atlas('portal', theme('NevoTheme.cs', 'ImagePortal'), 1024)
    for w, h in ((1280, 800), (800, 1280), (1024, 600), (768, 1024)):
        atlas('splashbg_%d' % w, ['splash_%dx%d' % (w, h)], w)
    tours = theme('TutorialTheme.cs', 'TutorialResources')  # two pages to an atlas
    for i in range(0, len(tours), 2):
        atlas('tutorial%d' % (i // 2 + 1), ['tutorial_' + t for t in tours[i:i + 2]], 960)
    font('font_HelveticaNeueStd22', 22)
    # NevoPortalKeysSelector: the overlays' places on the 272 px picture, in its key colours.
    mask('edit_portal_color', 272, [(50, 20, 172, 24, (255, 255, 0, 255)), (19, 50, 48, 120, (0, 0, 255, 255)),
                                    (121, 50, 48, 120, (0, 255, 0, 255)), (80, 80, 36, 36, (255, 0, 0, 255))])
