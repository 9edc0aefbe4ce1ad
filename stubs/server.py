#!/usr/bin/env python3
"""Stand-in for the exam platform's server (login, paper clips, file upload, paper post) and
for the update server (proxy-form requests for http://updates.example/examination/tool/<file>).
Python 3 standard library only. Data folder: stubs/data (users.txt, clips.txt, tool/), where it
also stores files/ and papers/. Tokens are random and kept in memory.

    python3 stubs/server.py [port] [data folder]
"""
import hashlib
import json
import os
import secrets
import sys
import threading
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, unquote_plus, urlsplit

PORT = int(sys.argv[1]) if len(sys.argv) > 1 else 8090
DATA = sys.argv[2] if len(sys.argv) > 2 else os.path.join(os.path.dirname(os.path.abspath(__file__)), "data")
TOKENS = {}  # access_token -> (refresh_token, account)
LOCK = threading.Lock()


def read_lines(name):
    path = os.path.join(DATA, name)
    if not os.path.exists(path):
        return []
    with open(path, encoding="utf-8") as f:
        return [line.split() for line in f if line.strip()]


def multipart_file(body, content_type):
    """The bytes and file name of the part named "file"; lines may end in LF or CRLF."""
    boundary = content_type.split("boundary=")[1].strip().encode()
    for part in body.split(b"--" + boundary):
        for sep in (b"\r\n\r\n", b"\n\n"):
            head, found, data = part.partition(sep)
            if found:
                break
        if not found or b'name="file"' not in head:
            continue
        filename = head.split(b'filename="')[1].split(b'"')[0].decode("utf-8")
        if data.endswith(b"\r\n"):
            data = data[:-2]
        elif data.endswith(b"\n"):
            data = data[:-1]
        return data, filename.replace("\\", "/").rsplit("/", 1)[-1]
    return None, None


class Handler(BaseHTTPRequestHandler):
    def answer(self, obj, status=200, content_type="application/json; charset=utf-8"):
        data = obj if isinstance(obj, bytes) else json.dumps(obj, ensure_ascii=False).encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def body(self):
        return self.rfile.read(int(self.headers.get("Content-Length", 0)))

    def form(self):
        return {k: v[0] for k, v in parse_qs(self.body().decode("utf-8"), keep_blank_values=True).items()}

    def serve_file(self, path):
        if not os.path.isfile(path):
            return self.answer(b"not found", 404, "text/plain")
        with open(path, "rb") as f:
            self.answer(f.read(), 200, "application/octet-stream")

    def user_of(self, form):
        with LOCK:
            entry = TOKENS.get(form.get("access_token", ""))
        if entry and entry[0] == form.get("refresh_token"):
            return entry[1]
        return None

    def do_GET(self):
        url = urlsplit(self.path)
        if url.netloc == "updates.example" and url.path.startswith("/examination/tool/"):
            return self.serve_file(os.path.join(DATA, "tool", os.path.basename(url.path)))
        if url.path.startswith("/files/"):
            return self.serve_file(os.path.join(DATA, "files", os.path.basename(url.path)))
        self.answer(b"not found", 404, "text/plain")

    def do_POST(self):
        path = urlsplit(self.path).path
        if path == "/oauth/token":
            form = self.form()
            if [form.get("username", ""), form.get("password", "")] in read_lines("users.txt"):
                access, refresh = secrets.token_hex(16), secrets.token_hex(16)
                with LOCK:
                    TOKENS[access] = (refresh, form["username"])
                return self.answer({"access_token": access, "expires_in": "7200", "refresh_token": refresh,
                                    "token_type": "bearer", "openid": hashlib.md5(form["username"].encode()).hexdigest()})
            return self.answer({"errcode": "40001", "msg": "账号或密码错误"})
        if path == "/paperclip/list":
            account = self.user_of(self.form())
            if account is None:
                return self.answer({"ret": 1, "errcode": 1, "msg": "登录已过期，请重新登录"})
            clips = [{"examclipid": c[1], "examclipname": " ".join(c[2:])} for c in read_lines("clips.txt") if c[0] == account]
            return self.answer({"ret": 0, "errcode": 0, "msg": "success", "data": clips})
        if path.startswith("/upload/"):
            data, filename = multipart_file(self.body(), self.headers.get("Content-Type", ""))
            if data is None:
                return self.answer({"result": "false", "errorCode": "1", "msg": "NO FILE"})
            md5 = hashlib.md5(data).hexdigest()
            suffix = os.path.splitext(filename)[1]
            os.makedirs(os.path.join(DATA, "files"), exist_ok=True)
            with open(os.path.join(DATA, "files", md5 + suffix), "wb") as f:
                f.write(data)
            host = self.headers.get("Host", "127.0.0.1:%d" % PORT)
            return self.answer({"result": "true", "errorCode": "0", "msg": "SUCCESS",
                                "info": {"url": "http://%s/files/%s%s" % (host, md5, suffix), "md5filename": md5,
                                         "suffix": suffix, "filesize": str(len(data))}})
        if path == "/paper/post":
            form = self.form()
            if self.user_of(form) != form.get("userid") or form.get("userid") is None:
                return self.answer({"ret": "1", "msg": "登录已过期，请重新登录"})
            paper = unquote_plus(form.get("paper", ""))
            try:
                root = ET.fromstring(paper)
            except ET.ParseError:
                return self.answer({"ret": "1", "msg": "试卷格式错误"})
            if not (root.findtext("papername") or "").strip():
                return self.answer({"ret": "1", "msg": "试卷名称不能为空"})
            if not root.findall("./bigSubject/SubjectItem/subSubjectItemList/SubjectItem"):
                return self.answer({"ret": "1", "msg": "试卷中没有试题"})
            os.makedirs(os.path.join(DATA, "papers"), exist_ok=True)
            with LOCK:
                exam_id = str(len(os.listdir(os.path.join(DATA, "papers"))) + 1001)
                with open(os.path.join(DATA, "papers", exam_id + ".xml"), "w", encoding="utf-8") as f:
                    f.write(paper)
            return self.answer({"ret": "0", "msg": "success", "data": {"examId": exam_id}})
        self.answer(b"not found", 404, "text/plain")

    def log_message(self, fmt, *args):
        sys.stderr.write("server: " + fmt % args + "\n")


if __name__ == "__main__":
    ThreadingHTTPServer(("127.0.0.1", PORT), Handler).serve_forever()
