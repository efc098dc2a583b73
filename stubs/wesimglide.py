#!/usr/bin/env python3
"""Stand-in for the WeSimGlide service, which the program reaches through its WeSimGlide URL
setting.

From wsg_events.json it answers php/RetrieveNewsWSG.php?newsType=1 ({status, data} with the
events, their dates placed near the current time), php/GetTaskDetails.php?entrySeqID=N (Title,
ShortDescription, LastUpdate; {} for an unknown ID) and php/GetTaskDPHX.php?entrySeqID=N (a zip of
the task's .pln, .wpr and a .dph XML with URLGroupEventPost; HTTP 404 for an unknown ID).
Usage: python3 stubs/wesimglide.py [port]   (default 8403; WeSimGlide URL http://127.0.0.1:8403/)
"""
import io
import json
import os
import sys
import zipfile
from datetime import datetime, timedelta, timezone
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlparse
from xml.sax.saxutils import escape

HERE = os.path.dirname(os.path.abspath(__file__))


def data():
    with open(os.path.join(HERE, 'wsg_events.json'), encoding='utf-8') as f:
        return json.load(f)


def when(delta):
    return (datetime.now(timezone.utc).replace(second=0, microsecond=0) + delta).strftime('%Y-%m-%dT%H:%M:%SZ')


def news():
    events = []
    for e in data()['events']:
        event = {k: v for k, v in e.items() if k not in ('MinutesToEvent', 'DaysPublished')}
        event.update(EventDate=when(timedelta(minutes=e['MinutesToEvent'])), Published=when(-timedelta(days=e['DaysPublished'])), NewsType=1)
        events.append(event)
    return {'status': 'success', 'data': events}


def package(task):
    buffer = io.BytesIO()
    with zipfile.ZipFile(buffer, 'w', zipfile.ZIP_DEFLATED) as z:
        for kind in ('pln', 'wpr'):
            z.write(os.path.join(HERE, task[kind]), task[kind])
        z.writestr(task['Title'] + '.dph', '<?xml version="1.0" encoding="utf-8"?>\n<DPHX><Title>%s</Title><URLGroupEventPost>%s</URLGroupEventPost></DPHX>'
                   % (escape(task['Title']), escape(task['URLGroupEventPost'])))
    return buffer.getvalue()


class Handler(BaseHTTPRequestHandler):
    def reply(self, status, body, kind='application/json'):
        self.send_response(status)
        self.send_header('Content-Type', kind)
        self.send_header('Content-Length', str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def do_GET(self):
        url = urlparse(self.path)
        call = os.path.basename(url.path)
        task = data()['tasks'].get(parse_qs(url.query).get('entrySeqID', [''])[0])
        if call == 'RetrieveNewsWSG.php':
            return self.reply(200, json.dumps(news()).encode('utf-8'))
        if call == 'GetTaskDetails.php':
            details = {} if task is None else {'Title': task['Title'], 'ShortDescription': task['ShortDescription'],
                                               'LastUpdate': when(-timedelta(days=task['DaysUpdated']))}
            return self.reply(200, json.dumps(details).encode('utf-8'))
        if call == 'GetTaskDPHX.php' and task is not None:
            return self.reply(200, package(task), 'application/zip')
        self.reply(404, b'Not found', 'text/plain')


if __name__ == '__main__':
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8403
    ThreadingHTTPServer(('127.0.0.1', port), Handler).serve_forever()
