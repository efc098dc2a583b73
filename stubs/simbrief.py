#!/usr/bin/env python3
"""Stand-in for Simbrief's flight plan fetcher, which the program reaches through its Simbrief
URL setting.

GET api/xml.fetcher.php?userid=ID or ?username=NAME answers, for a user of simbrief_users.json,
the XML that Simbrief.cs reads (userid, directory, a file named FS2020 with its link); an unknown
user gets HTTP 400. GET files/NAME serves a user's linked .pln from this folder.
Usage: python3 stubs/simbrief.py [port]   (default 8402; Simbrief URL http://127.0.0.1:8402/)
"""
import json
import os
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlparse
from xml.sax.saxutils import escape

HERE = os.path.dirname(os.path.abspath(__file__))


def users():
    with open(os.path.join(HERE, 'simbrief_users.json'), encoding='utf-8') as f:
        return json.load(f)


class Handler(BaseHTTPRequestHandler):
    def reply(self, status, body, kind='application/xml'):
        data = body.encode('utf-8')
        self.send_response(status)
        self.send_header('Content-Type', kind)
        self.send_header('Content-Length', str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_GET(self):
        url = urlparse(self.path)
        if url.path.endswith('/api/xml.fetcher.php'):
            query = parse_qs(url.query)
            user = next((u for u in users() if u['userid'] in query.get('userid', [])
                         or u['username'].lower() in [n.lower() for n in query.get('username', [])]), None)
            if user is None:
                return self.reply(400, '<OFP><fetch><status>Error: Unknown UserID</status></fetch></OFP>')
            directory = 'http://%s/files/' % self.headers.get('Host', '127.0.0.1')
            return self.reply(200, '<OFP><fetch><userid>%s</userid><status>Success</status></fetch>'
                              '<fms_downloads><directory>%s</directory><file><name>FS2020</name><link>%s</link></file>'
                              '</fms_downloads></OFP>' % (escape(user['userid']), escape(directory), escape(user['plan'])))
        name = os.path.basename(url.path)
        if url.path.startswith('/files/') and name in [u['plan'] for u in users()]:
            with open(os.path.join(HERE, name), encoding='utf-8') as f:
                return self.reply(200, f.read())
        self.reply(404, '<OFP><fetch><status>Error: Not found</status></fetch></OFP>')


if __name__ == '__main__':
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8402
    ThreadingHTTPServer(('127.0.0.1', port), Handler).serve_forever()
