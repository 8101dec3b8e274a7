# Stand-in for the game server: accepts one client on 127.0.0.1, sends it one welcome message, keeps the connection open
# and prints each message the client sends.
# Message: int32 little-endian length, then the payload: int32 command (1), int32 length + UTF-8 text.
# Usage: python3 stubs/server/game_server.py [PORT] [TEXT]   (PORT default 8766)
import socket
import struct
import sys

port = int(sys.argv[1]) if len(sys.argv) > 1 else 8766
text = (sys.argv[2] if len(sys.argv) > 2 else "welcome").encode("utf-8")


def read(conn, size):
    data = b""
    while len(data) < size:
        part = conn.recv(size - len(data))
        if not part:
            return None
        data += part
    return data


def show(payload):
    if len(payload) >= 8:
        cmd, size = struct.unpack_from("<ii", payload)
        if 0 <= size <= len(payload) - 8:
            return "%d %s" % (cmd, payload[8:8 + size].decode("utf-8", "replace"))
    return payload.hex()


srv = socket.socket(socket.AF_INET, socket.SOCK_STREAM)
srv.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
srv.bind(("127.0.0.1", port))
srv.listen(1)
print("game server on 127.0.0.1:%d" % port, flush=True)
while True:
    conn, addr = srv.accept()
    print("client", addr, flush=True)
    payload = struct.pack("<ii", 1, len(text)) + text
    conn.sendall(struct.pack("<i", len(payload)) + payload)
    while True:
        head = read(conn, 4)
        payload = head and read(conn, struct.unpack("<i", head)[0])
        if payload is None:
            break
        print("message", show(payload), flush=True)
    conn.close()
    print("client closed", flush=True)
