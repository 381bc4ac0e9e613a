#!/usr/bin/env python3
"""Stand-in for the WELSANIX multi-decoder's HTTP JSON interface (the device 008 drives).

The real device decodes streams onto its video outputs; this plain server decodes nothing. It keeps
what the commands set -- the outputs' modes, each screen's layout, the stream in each window, the
stream groups and the playback state of each window -- and answers the get commands from that
state. Commands come as GET /api/<Command>?<params> or as POST /api/ with {"<Command>": {params}};
replies are {"code": "0", "<Command>": <payload>}, any other code an error. Login checks the user
and password given on the command line and sets the session cookie every other command needs.

    python3 decoder.py PORT [USER PASSWORD [SCREENS]]     (listens on 127.0.0.1 only)
"""
import datetime
import json
import secrets
import sys
import threading
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qsl, urlsplit

LAYOUTS = {"1x1": 1, "2x2": 4, "3x3": 9, "4x4": 16}
TIME = "%Y-%m-%d %H:%M:%S"


class Decoder:
    def __init__(self, user, password, screens):
        self.user, self.password = user, password
        self.sessions = set()
        self.lock = threading.Lock()
        self.outputs = [{"name": "HDMI-%d" % (i + 1), "x": 1920 * i, "y": 0, "width": 1920, "height": 1080, "refresh": 60.0,
                         "modes": [{"width": 1920, "height": 1080, "refresh": 60.0}, {"width": 1280, "height": 720, "refresh": 60.0}]}
                        for i in range(screens)]
        self.layouts = {str(i): "1x1" for i in range(screens)}
        self.streams = {}   # (screen, window) -> the AddStream parameters
        self.records = {}   # (screen, window) -> {"status", "speed", "at", "since"} for playback streams
        self.groups = {}    # name -> list of GroupInfo

    def window(self, p, key="window"):
        screen, window = str(p.get("screen", "")), p.get(key, p.get("windows", ""))
        if screen not in self.layouts:
            raise KeyError("no screen %s" % screen)
        if not str(window).isdigit() or int(window) >= LAYOUTS[self.layouts[screen]]:
            raise KeyError("no window %s on screen %s" % (window, screen))
        return int(screen), int(window)

    def at(self, rec):
        """Where a window's playback is now: its last position plus the time played since, at its speed."""
        if rec["status"] != 1:
            return rec["at"]
        return rec["at"] + (datetime.datetime.now() - rec["since"]) * rec["speed"]

    def run(self, name, p):
        s = self
        if name == "GetScreenCount":
            return {"count": len(s.layouts)}
        if name == "ListOutput":
            return s.outputs
        if name == "SetOutput":
            out = next(o for o in s.outputs if o["name"] == p.get("name"))
            mode = next(m for m in out["modes"] if m["width"] == int(p.get("width", 0)) and m["height"] == int(p.get("height", 0)))
            out.update(mode)
            return {}
        if name == "GetLayout":
            return dict(s.layouts)
        if name == "GetWindowCount":
            return {k: LAYOUTS[v] for k, v in s.layouts.items()}
        if name == "SetLayout":
            screen, layout = str(p.get("screen")), p.get("layout")
            if screen not in s.layouts or layout not in LAYOUTS:
                raise KeyError("bad screen or layout")
            s.layouts[screen] = layout
            for key in [k for k in s.streams if k[0] == int(screen) and k[1] >= LAYOUTS[layout]]:
                s.streams.pop(key)
                s.records.pop(key, None)
            return {"screen": int(screen), "layout": layout}
        if name == "AddStream":
            key = s.window(p)
            s.streams[key] = dict(p, screen=key[0], window=key[1], stream=str(p.get("type", "")))
            s.records.pop(key, None)
            if p.get("begintime"):
                begin = datetime.datetime.strptime(str(p["begintime"])[:19], TIME)
                s.records[key] = {"status": 1, "speed": 1, "at": begin, "since": datetime.datetime.now()}
            return {}
        if name == "DeleteStream":
            key = s.window(p)
            if key not in s.streams:
                raise KeyError("no stream in that window")
            s.streams.pop(key)
            s.records.pop(key, None)
            return {}
        if name == "ListStream":
            return [dict(v) for v in s.streams.values()]
        if name == "ListStreamStatus":
            return [{"screen": k[0], "window": k[1], "status": s.records[k]["status"] if k in s.records else 1,
                     "speed": s.records[k]["speed"] if k in s.records else 1,
                     "attime": s.at(s.records[k]).strftime(TIME) if k in s.records else "", "scan": 0} for k in s.streams]
        if name in ("GetRecord", "SetRecord"):
            key = s.window(p)
            rec = s.records[key]
            if name == "SetRecord":
                rec["at"], rec["since"] = s.at(rec), datetime.datetime.now()
                command, param = p.get("command"), p.get("param")
                if command == "stop":
                    s.streams.pop(key, None)
                    s.records.pop(key)
                elif command in ("play", "pause"):
                    rec["status"] = 1 if command == "play" else 2
                elif command == "speed":
                    rec["speed"] = int(float(param)) if float(param).is_integer() else float(param)
                elif command == "seek":
                    rec["at"] = datetime.datetime.strptime(str(param)[:19], TIME)
                else:
                    raise KeyError("unknown record command %s" % command)
                return {}
            return {"speed": rec["speed"], "status": rec["status"], "attime": s.at(rec).strftime(TIME)}
        if name == "QueryRecord":
            return [{"file": v.get("url", ""), "begintime": v["begintime"], "endtime": v.get("endtime", ""), "type": v["stream"]}
                    for v in s.streams.values() if v.get("begintime")]
        if name == "AddStreamGroup":
            s.groups[p["name"]] = p.get("group", [])
            return {"name": p["name"], "group": s.groups[p["name"]]}
        if name == "GetStreamGroup":
            return {"group": s.groups[p["name"]]}
        if name == "ListStreamGroup":
            return sorted(s.groups)
        if name == "DeleteStreamGroup":
            s.groups.pop(p["name"])
            return {}
        raise NotImplementedError(name)


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlsplit(self.path)
        self.answer(url.path[len("/api/"):] if url.path.startswith("/api/") else "", dict(parse_qsl(url.query)))

    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length") or 0))
        try:
            (name, params), = json.loads(body or b"{}").items()
        except ValueError:
            name, params = "", {}
        self.answer(name if self.path.startswith("/api") else "", params or {})

    def answer(self, name, params):
        decoder, cookie = self.server.decoder, None
        session = dict(c.strip().split("=", 1) for c in (self.headers.get("Cookie") or "").split(";") if "=" in c).get("session")
        with decoder.lock:
            try:
                if name == "Login":
                    if (params.get("username"), params.get("password")) != (decoder.user, decoder.password):
                        reply = {"code": "-1", "Login": {"code": "-1", "msg": "wrong user name or password"}}
                    else:
                        cookie = secrets.token_hex(8)
                        decoder.sessions.add(cookie)
                        reply = {"code": "0", "Login": {"code": "0", "msg": "ok"}}
                elif session not in decoder.sessions:
                    reply = {"code": "-2", name: {"code": "-2", "msg": "not logged in"}}
                elif name == "Logout":
                    decoder.sessions.discard(session)
                    reply = {"code": "0", "Logout": {"code": "0", "msg": "ok"}}
                else:
                    reply = {"code": "0", name: decoder.run(name, params)}
            except NotImplementedError as e:
                reply = {"code": "-3", name: {"code": "-3", "msg": "unknown command " + str(e)}}
            except (LookupError, ValueError, StopIteration) as e:
                reply = {"code": "-4", name: {"code": "-4", "msg": str(e)}}
        data = json.dumps(reply).encode()
        self.send_response(200)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(data)))
        if cookie:
            self.send_header("Set-Cookie", "session=%s; Path=/" % cookie)
        self.end_headers()
        self.wfile.write(data)

    def log_message(self, *args):
        pass


if __name__ == "__main__":
    args = sys.argv[1:]
    server = ThreadingHTTPServer(("127.0.0.1", int(args[0])), Handler)
    server.decoder = Decoder(args[1] if len(args) > 1 else "admin", args[2] if len(args) > 2 else "admin",
                             int(args[3]) if len(args) > 3 else 4)
    print("decoder stand-in on 127.0.0.1:%d" % server.server_address[1], flush=True)
    server.serve_forever()
