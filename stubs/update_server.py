#!/usr/bin/env python3
"""Stand-in for the program's update server (see README), a plain Python 3 standard-library HTTP
server for this machine. It is told the newest version, its date, its info text and the file to hand
out. A GET of any address but the file's, with ?version=X&programname=Y, answers the XML that
ProgramUpdate reads, each element on its own line; UpdateAvailable is True only when the newest
version is newer than X. A GET of /file/<name> returns the file."""
import argparse
import os
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit
from xml.sax.saxutils import escape


def version_tuple(text):
    parts = [int(part) for part in text.split('.') if part.isdigit()]
    while parts and parts[-1] == 0:
        parts.pop()
    return tuple(parts)


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlsplit(self.path)
        file_path = '/file/' + os.path.basename(args.file)
        if url.path == file_path:
            with open(args.file, 'rb') as f:
                self.answer(f.read(), 'application/octet-stream')
            return
        running = parse_qs(url.query).get('version', [''])[0]
        available = version_tuple(args.version) > version_tuple(running)
        host = self.headers.get('Host', 'localhost:%d' % args.port)
        lines = ['<?xml version="1.0" encoding="utf-8"?>', '<Update>',
                 '<UpdateAvailable>%s</UpdateAvailable>' % available,
                 '<Version>%s</Version>' % escape(args.version),
                 '<Date>%s</Date>' % escape(args.date),
                 '<UpdateFile>http://%s%s</UpdateFile>' % (host, file_path),
                 '<Info>%s</Info>' % escape(args.info),
                 '</Update>']
        self.answer('\n'.join(lines).encode('utf-8'), 'text/xml; charset=utf-8')

    def answer(self, body, content_type):
        self.send_response(200)
        self.send_header('Content-Type', content_type)
        self.send_header('Content-Length', str(len(body)))
        self.end_headers()
        self.wfile.write(body)


parser = argparse.ArgumentParser(description=__doc__)
parser.add_argument('--port', type=int, default=8731)
parser.add_argument('--version', required=True)
parser.add_argument('--date', required=True)
parser.add_argument('--info', default='')
parser.add_argument('--file', required=True)
args = parser.parse_args()
ThreadingHTTPServer(('127.0.0.1', args.port), Handler).serve_forever()
