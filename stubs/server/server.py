#!/usr/bin/env python3
"""Stand-in for the product's servers (these machines can't reach them), on 127.0.0.1 only.

folga reaches it through FOLGA_SERVER: https://HOST/PATH becomes FOLGA_SERVER/HOST/PATH.
- updates.example: feed.json, latest.json (each with a .sig: RSA-SHA256, base64, signed with
  test-key.pem, the test key whose public half is in Updater) and the release exe.
- app.example/api/* and stats.example/api/telemetry: records each post in posts.jsonl.
- ranking.example/api/{submit,me,board,forget}: a ranking board kept in ranking.json.

Usage:
  server.py serve STATE [PORT]      serve (PORT 0 picks one; the port is written to STATE/port)
  server.py release STATE VERSION EXE [NOTES]   offer EXE as VERSION, signed
  server.py sign STATE NAME          sign STATE/NAME again (after editing it)
"""
import base64, datetime, hashlib, json, os, subprocess, sys, threading
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

KEY = os.path.join(os.path.dirname(os.path.abspath(__file__)), "test-key.pem")
lock = threading.Lock()


def sign(state, name):
    path = os.path.join(state, name)
    sig = subprocess.run(["openssl", "dgst", "-sha256", "-sign", KEY, "-binary", path], check=True, capture_output=True).stdout
    with open(path + ".sig", "w") as f:
        f.write(base64.b64encode(sig).decode())


def write(state, name, data, signed=True):
    with open(os.path.join(state, name), "wb") as f:
        f.write(data)
    if signed:
        sign(state, name)


def now():
    return datetime.datetime.now(datetime.timezone.utc).strftime("%Y-%m-%dT%H:%M:%SZ")


def setup(state):
    os.makedirs(state, exist_ok=True)
    if not os.path.exists(os.path.join(state, "feed.json")):
        feed = {
            "seq": 1,
            "notices": [{"id": "boas-vindas", "title": "Servidor local", "text": "Avisos do servidor de teste.", "level": "info"}],
            "changelog": [{"version": "1.1.4", "date": "2026-12-01", "items": ["Primeira versão servida aqui."]}],
            "ideas": [{"id": "modo-escuro", "title": "Modo escuro automático", "text": "Seguir o horário do pôr do sol."}],
        }
        write(state, "feed.json", json.dumps(feed, ensure_ascii=False, indent=1).encode())
    if not os.path.exists(os.path.join(state, "latest.json")):
        release(state, "1.1.4", None, "")


def release(state, version, exe, notes):
    info = {"version": version, "url": "https://updates.example/folga.exe", "notes": notes, "issuedAt": now()}
    if exe:
        data = open(exe, "rb").read()
        write(state, "folga.exe", data, signed=False)
        info.update(sha256=hashlib.sha256(data).hexdigest(), size=len(data))
    write(state, "latest.json", json.dumps(info, ensure_ascii=False).encode())


def board_file(state):
    return os.path.join(state, "ranking.json")


def load_board(state):
    try:
        with open(board_file(state)) as f:
            return json.load(f)
    except (OSError, ValueError):
        return {}


def code_of(install, salt):
    digest = hashlib.sha256((salt + install).encode()).digest()
    return "".join("ABCDEFGHJKMNPQRSTUVWXYZ23456789"[b % 31] for b in digest[:6])


NAMES = ["Capivara", "Tatu", "Jaguatirica", "Tucano", "Sagui", "Quati", "Ariranha", "Mico"]
MOODS = ["Gelada", "Veloz", "Tranquila", "Turbo", "Serena", "Ligeira"]


def entry_value(e, kind):
    load = e["bench"].get("load") or {}
    if kind == "frio":
        return load.get("gpuTempC")
    if kind == "clock-cpu":
        return load.get("cpuMaxMhz")
    if kind == "clock-gpu":
        return load.get("gpuMaxMhz")
    return e["score"]


def ranked(entries, kind):
    rows = [e for e in entries if entry_value(e, kind) is not None]
    return sorted(rows, key=lambda e: entry_value(e, kind), reverse=kind != "frio")


def position(entries, install, pick):
    rows = ranked([e for e in entries if pick(e)], "geral")
    for i, e in enumerate(rows):
        if e["install"] == install:
            return {"pos": i + 1, "total": len(rows)}
    return {"pos": 0, "total": len(rows)}


def me_reply(board, install):
    e = board[install]
    entries = list(board.values())
    return {
        "ok": True, "best": e["score"], "pending": False, "nick": e["nick"], "friend": e["friend"],
        "rank": {
            "global": position(entries, install, lambda x: True),
            "same": position(entries, install, lambda x: x["cpu"] == e["cpu"] and x["gpu"] == e["gpu"]),
            "cpu": position(entries, install, lambda x: x["cpu"] == e["cpu"]),
            "gpu": position(entries, install, lambda x: x["gpu"] == e["gpu"]),
        },
    }


def ranking(state, action, body):
    install = body.get("install") or ""
    with lock:
        board = load_board(state)
        if action == "submit":
            bench = body.get("bench") or {}
            score = (bench.get("score") or {}).get("total")
            if not install or not isinstance(score, int) or score <= 0:
                return 400, {"ok": False, "error": "resultado inválido"}
            hw = bench.get("hw") or {}
            old = board.get(install)
            n = int(hashlib.sha256(install.encode()).hexdigest(), 16)
            board[install] = {
                "install": install, "bench": bench, "score": max(score, old["score"]) if old else score,
                "nick": old["nick"] if old else "%s %s #%04d" % (NAMES[n % 8], MOODS[n // 8 % 6], n % 10000),
                "friend": code_of(install, "amigo"), "cpu": hw.get("cpu", ""), "gpu": hw.get("gpu", ""),
                "country": "", "at": bench.get("at", ""),
            }
            json.dump(board, open(board_file(state), "w"), ensure_ascii=False)
            return 200, me_reply(board, install)
        if action == "me":
            if install not in board:
                return 404, {"ok": False, "error": "não encontrado"}
            return 200, me_reply(board, install)
        if action == "forget":
            board.pop(install, None)
            json.dump(board, open(board_file(state), "w"), ensure_ascii=False)
            return 200, {"ok": True}
        if action == "board":
            kind = body.get("kind") or "geral"
            rows = list(board.values())
            if body.get("cpu"):
                rows = [e for e in rows if e["cpu"] == body["cpu"]]
            if body.get("gpu"):
                rows = [e for e in rows if e["gpu"] == body["gpu"]]
            if body.get("only") is not None:
                rows = [e for e in rows if e["friend"] in body["only"]]
            rows = ranked(rows, kind)
            limit = int(body.get("limit") or 50)
            items = [{"pos": i + 1, "score": e["score"], "nick": e["nick"], "cpu": e["cpu"], "gpu": e["gpu"],
                      "country": e["country"], "at": e["at"], "value": entry_value(e, kind)} for i, e in enumerate(rows[:limit])]
            return 200, {"name": kind, "total": len(rows), "items": items}
    return 404, {"ok": False}


class Handler(BaseHTTPRequestHandler):
    state = "."

    def log_message(self, *args):
        pass

    def send(self, status, body, kind="application/json"):
        data = body if isinstance(body, bytes) else json.dumps(body, ensure_ascii=False, separators=(",", ":")).encode()
        self.send_response(status)
        self.send_header("Content-Type", kind)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_GET(self):
        parts = self.path.split("?")[0].strip("/").split("/")
        if len(parts) == 2 and parts[0] == "updates.example" and parts[1] in ("feed.json", "feed.json.sig", "latest.json", "latest.json.sig", "folga.exe"):
            path = os.path.join(self.state, parts[1])
            if os.path.exists(path):
                return self.send(200, open(path, "rb").read(), "application/octet-stream")
        self.send(404, {"ok": False})

    def do_POST(self):
        parts = self.path.split("?")[0].strip("/").split("/")
        length = int(self.headers.get("Content-Length") or 0)
        raw = self.rfile.read(length).decode("utf-8", "replace")
        try:
            body = json.loads(raw) if raw else {}
        except ValueError:
            return self.send(400, {"ok": False, "error": "json"})
        host = parts[0] if parts else ""
        if host in ("app.example", "stats.example") and len(parts) >= 3 and parts[1] == "api":
            with lock, open(os.path.join(self.state, "posts.jsonl"), "a") as f:
                f.write(json.dumps({"at": now(), "host": host, "path": "/".join(parts[2:]), "body": body}, ensure_ascii=False) + "\n")
            return self.send(200, {"ok": True})
        if host == "ranking.example" and len(parts) == 3 and parts[1] == "api":
            status, reply = ranking(self.state, parts[2], body)
            return self.send(status, reply)
        self.send(404, {"ok": False})


def main(argv):
    if len(argv) < 2:
        print(__doc__)
        return 2
    cmd, state = argv[0], os.path.abspath(argv[1])
    setup(state)
    if cmd == "release":
        release(state, argv[2], argv[3], argv[4] if len(argv) > 4 else "")
    elif cmd == "sign":
        sign(state, argv[2])
    elif cmd == "serve":
        Handler.state = state
        server = ThreadingHTTPServer(("127.0.0.1", int(argv[2]) if len(argv) > 2 else 0), Handler)
        with open(os.path.join(state, "port"), "w") as f:
            f.write(str(server.server_address[1]))
        server.serve_forever()
    return 0


if __name__ == "__main__":
    sys.exit(main(sys.argv[1:]))
