#!/usr/bin/env python3
"""代替 (stand-in): WorkLog サーバー。python3 の標準ライブラリだけで 127.0.0.1:5080 に立つ。

POST PostURL (と Debug ビルドの PostDevURL) のパス:
  Bearer トークンがサインインの代替が出すような、形式の正しい期限内の JWT 形式でなければ 401、
  本文がクライアントの送る JSON 配列 (logs {windowTitle, machineName, licenseKey, appName,
  start_time, end_time, doc_count} と version を持つオブジェクト) でなければ 400。
  各レコードをトークンのユーザー名付きで JSON Lines のファイルに追記し、保存数を JSON で返す。
POST ChexkB2CURL のパス: そのようなトークンなら {"code":"0"}、それ以外は {"code":"999"}。

使い方: python3 stubs/worklog_server.py [--port 5080] [--store worklog_records.jsonl]
"""
import argparse
import base64
import json
import time
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

POST_PATHS = ("/api/worklog", "/dev/api/worklog")
CHECK_PATH = "/api/checkb2cuser"
LOG_KEYS = {"windowTitle", "machineName", "licenseKey", "appName", "start_time", "end_time", "doc_count"}


def decode_part(part):
    return json.loads(base64.urlsafe_b64decode(part + "=" * (-len(part) % 4)))


def token_user(authorization):
    """トークンのユーザー名。形式が違うか期限切れなら None"""
    if not authorization or not authorization.startswith("Bearer "):
        return None
    parts = authorization[len("Bearer "):].split(".")
    if len(parts) != 3:
        return None
    try:
        header, payload = decode_part(parts[0]), decode_part(parts[1])
    except ValueError:
        return None
    if not isinstance(header, dict) or header.get("typ") != "JWT" or not isinstance(payload, dict):
        return None
    name, exp = payload.get("name"), payload.get("exp")
    if not isinstance(name, str) or not name or not isinstance(exp, (int, float)) or exp < time.time():
        return None
    return name


def valid_records(body):
    if not isinstance(body, list):
        return False
    for record in body:
        if not isinstance(record, dict) or "version" not in record:
            return False
        logs = record.get("logs")
        if not isinstance(logs, dict) or not LOG_KEYS <= logs.keys() or not isinstance(logs["doc_count"], int):
            return False
    return True


class Handler(BaseHTTPRequestHandler):
    store = "worklog_records.jsonl"

    def answer(self, status, body):
        data = json.dumps(body).encode()
        self.send_response(status)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_POST(self):
        raw = self.rfile.read(int(self.headers.get("Content-Length") or 0))
        user = token_user(self.headers.get("Authorization"))
        if self.path == CHECK_PATH:
            return self.answer(200, {"code": "0" if user else "999"})
        if self.path not in POST_PATHS:
            return self.answer(404, {"error": "not found"})
        if user is None:
            return self.answer(401, {"error": "invalid token"})
        try:
            body = json.loads(raw.decode("utf-8-sig"))
        except ValueError:
            body = None
        if not valid_records(body):
            return self.answer(400, {"error": "invalid body"})
        with open(self.store, "a", encoding="utf-8") as out:
            for record in body:
                out.write(json.dumps(dict(record, user=user), ensure_ascii=False) + "\n")
        self.answer(200, {"stored": len(body)})


def main():
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument("--port", type=int, default=5080)
    parser.add_argument("--store", default=Handler.store)
    args = parser.parse_args()
    Handler.store = args.store
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    print(f"WorkLog server stand-in on http://127.0.0.1:{args.port}, records in {args.store}", flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
