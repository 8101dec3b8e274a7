#!/usr/bin/env python3
"""Makes the client's binary data (all git-ignored), run from the repo root:
  src/Resources/version.bytes, <resVersion>.bytes, <codeVersion>.bytes (package file lists),
  src/Resources/<hash>.bytes (packaged RC4-encrypted data files), src/StreamingAssets/<hash>
  (packaged bundles), src/StreamingAssets/lua.zip (from src/Lua) and the CDN folder stubs/cdn/
  (version, file lists, res/<hash>).
Usage: python3 src/make_data.py [--cdn-major N] [CDN_DIR]
  With CDN_DIR only that CDN folder is written (version N.1, or N.0 when N is not the app's major).
Formats: version = 5 x int32 (major, minor, svn, resVersion, codeVersion); file list = int32 count,
then count x (int32 crc of the name, int64 hash); hash = contentCrc << 32 | size << 6 | type.
"""
import json, os, shutil, struct, sys, zipfile, zlib

ROOT = os.path.dirname(os.path.dirname(os.path.abspath(__file__)))
SRC = os.path.join(ROOT, 'src')
RES, SA = os.path.join(SRC, 'Resources'), os.path.join(SRC, 'StreamingAssets')
KEY = b'YOUR_SECRET_KEY'  # ResourceCenter's key
APK = (1, 0, 0, 100, 200)  # major, minor, svn, resVersion, codeVersion
CDN = (1, 1, 0, 101, 201)


def crc(name):
    return struct.unpack('<i', struct.pack('<I', zlib.crc32(name.encode('utf-8'))))[0]


def file_hash(data, res_type):
    return struct.unpack('<q', struct.pack('<Q', zlib.crc32(data) << 32 | len(data) << 6 | res_type))[0]


def rc4(data):
    s, j = list(range(256)), 0
    for i in range(256):
        j = (j + s[i] + KEY[i % len(KEY)]) & 0xFF
        s[i], s[j] = s[j], s[i]
    out, i, j = bytearray(), 0, 0
    for b in data:
        i = (i + 1) & 0xFF
        j = (j + s[i]) & 0xFF
        s[i], s[j] = s[j], s[i]
        out.append(b ^ s[(s[i] + s[j]) & 0xFF])
    return bytes(out)


def node(name, components=(), children=(), **fields):
    return dict(fields, name=name, components=list(components), children=list(children))


def bundle(*assets, scenes=()):
    return json.dumps({'assets': list(assets), 'scenes': list(scenes)}).encode('utf-8')


def prefab(name, *children):
    return {'name': name, 'type': 'GameObject', 'root': node(name, (), children)}


def manifest(deps):
    return bundle({'name': 'AssetBundleManifest', 'type': 'AssetBundleManifest', 'dependencies': deps})


DEPS = {'uis/prefabs/common': ['uis/atlas/atlas_expression']}
UIROOT = prefab('uiroot', node('Canvas', ['Canvas', 'GraphicRaycaster', 'CanvasScaler'],
                               [node('Huds'), node('Titles'), node('TitlesHide')],
                               renderMode='ScreenSpaceCamera', worldCamera='Camera'),
                node('Camera', ['Camera']))
# name -> (type, content); the manifest bundle's name is "" (crc 0)
PACKAGE = {
    '': (0, manifest(DEPS)),
    'uis/prefabs/base/uiroot': (0, bundle(UIROOT)),
    'scenes/resnormal_12/emptyscene/emptyscene.bundle': (0, bundle(scenes=['EmptyScene'])),
    'uis/atlas/atlas_expression': (0, bundle({'name': 'expression_1', 'type': 'Sprite'})),
    'uis/prefabs/common': (0, bundle(prefab('common', node('Title')))),
    'uis/icons/icon_1': (0, bundle({'name': 'icon_1', 'type': 'Texture2D', 'width': 64, 'height': 64})),
}
CDN_ONLY = {  # base files (type 0) come with the update, types above 0 later in the background
    '': (0, manifest(dict(DEPS, **{'uis/prefabs/notice': ['uis/atlas/atlas_expression']}))),
    'uis/prefabs/notice': (0, bundle(prefab('notice', node('Text')))),
    'scenes/resupdate_1/scene_1/scene_1.bundle': (1, bundle(scenes=['Scene_1'])),
    'models/prefabs/monster_1': (1, bundle(prefab('monster_1'))),
    'audios/bgm': (2, bundle({'name': 'bgm', 'type': 'AudioClip', 'length': 30.0})),
    'audios/click': (2, bundle({'name': 'click', 'type': 'AudioClip', 'length': 0.5})),
}
CODE = {'gameconfig': rc4(b'name=demo\nversion=1\n')}  # data files read by ResourceCenter.LoadFile
CDN_CODE = {'gameconfig': rc4(b'name=demo\nversion=2\n')}


def write(path, data):
    os.makedirs(os.path.dirname(path), exist_ok=True)
    with open(path, 'wb') as f:
        f.write(data)


def file_list(files):
    return struct.pack('<i', len(files)) + b''.join(struct.pack('<iq', crc(n), h) for n, h in files.items())


def hashed(items):
    """name -> (type, content) gives name -> hash and hash -> content."""
    names = {n: file_hash(c, t) for n, (t, c) in items.items()}
    return names, {names[n]: c for n, (t, c) in items.items()}


def make_cdn(out, major):
    version = CDN if major == APK[0] else (major, 0) + CDN[2:]
    res_names, res_files = hashed(dict(PACKAGE, **CDN_ONLY))
    code_names, code_files = hashed({n: (0, c) for n, c in CDN_CODE.items()})
    shutil.rmtree(out, ignore_errors=True)
    write(os.path.join(out, 'version'), struct.pack('<5i', *version))
    write(os.path.join(out, str(version[3])), file_list(res_names))
    write(os.path.join(out, str(version[4])), file_list(code_names))
    for h, content in list(res_files.items()) + list(code_files.items()):
        write(os.path.join(out, 'res', str(h)), content)


def make_package():
    for f in os.listdir(RES):
        if f.endswith('.bytes'):
            os.remove(os.path.join(RES, f))
    shutil.rmtree(SA, ignore_errors=True)
    write(os.path.join(RES, 'version.bytes'), struct.pack('<5i', *APK))
    res_names, res_files = hashed(PACKAGE)
    code_names, code_files = hashed({n: (0, c) for n, c in CODE.items()})
    write(os.path.join(RES, '%d.bytes' % APK[3]), file_list(res_names))
    write(os.path.join(RES, '%d.bytes' % APK[4]), file_list(code_names))
    for h, content in res_files.items():
        write(os.path.join(SA, str(h)), content)
    for h, content in code_files.items():
        write(os.path.join(RES, '%d.bytes' % h), content)
    lua = os.path.join(SRC, 'Lua')
    with zipfile.ZipFile(os.path.join(SA, 'lua.zip'), 'w', zipfile.ZIP_DEFLATED) as z:
        for folder, _, files in os.walk(lua):
            for f in sorted(files):
                path = os.path.join(folder, f)
                z.write(path, os.path.relpath(path, lua).replace(os.sep, '/'))


if __name__ == '__main__':
    args = sys.argv[1:]
    major = APK[0]
    if args[:1] == ['--cdn-major']:
        major, args = int(args[1]), args[2:]
    if args:
        make_cdn(os.path.abspath(args[0]), major)
    else:
        make_package()
        make_cdn(os.path.join(ROOT, 'stubs', 'cdn'), major)
