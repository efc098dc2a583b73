#!/usr/bin/env python3
"""Stand-in for the group server that the program reaches through its server URL (httpURL).

Answers the POST calls the program makes: sendj.php, setgroup.php, getgroup.php, settask.php and
gettask.php, taking and answering the JSON of TrackerItem, TrackerItems and TrackerTaskItem, with
TRUE, FALSE and FALSESECRET where the program expects them. Everything is kept in memory.
Usage: python3 stubs/groupserver.py [port]   (default 8401; httpURL http://127.0.0.1:8401)
"""
import json
import sys
import time
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

SEEN_SECONDS = 60  # a pilot is in the group's list while he sent within this time
pilots = {}  # group -> {pilot id -> [item, first seen, last seen]}
secrets = {}  # group -> MD5 hash of its secret
tasks = {}  # group -> task item


def send_item(item):
    now = time.time()
    group = pilots.setdefault(item.get('GN', ''), {})
    seen = group.setdefault(item.get('ID', ''), [item, now, now])
    seen[0], seen[2] = item, now
    items = [dict(i, ONLINE=round((now - first) / 60, 1)) for i, first, last in group.values() if now - last <= SEEN_SECONDS]
    return {'GN': item.get('GN', ''), 'ID': item.get('ID', ''), 'ITEMS': items}


def set_group(item):
    group, secret = item.get('GN', ''), item.get('SECRET', '')
    if item.get('CMD') != 'SETSECRET' or not group or not secret:
        return 'FALSE'
    if secrets.setdefault(group, secret) != secret:
        return 'FALSESECRET'
    return 'TRUE'


def get_group(item):
    group = item.get('GN', '')
    if group not in secrets:
        return 'FALSE'
    return {'GN': group, 'TASK': tasks.get(group, {}).get('TASK', '')}


def set_task(item):
    group = item.get('GN', '')
    if group not in secrets or not item.get('TASK') or not item.get('TASKDATA'):
        return 'FALSE'
    if secrets[group] != item.get('SECRET'):
        return 'FALSESECRET'
    tasks[group] = dict(item, SECRET='', CMD='')
    return 'TRUE'


def get_task(item):
    return tasks.get(item.get('GN', ''), 'FALSE')


CALLS = {'sendj.php': send_item, 'setgroup.php': set_group, 'getgroup.php': get_group,
         'settask.php': set_task, 'gettask.php': get_task}


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        call = CALLS.get(self.path.split('?')[0].rsplit('/', 1)[-1])
        if call is None:
            return self.send_error(404)
        try:
            item = json.loads(self.rfile.read(int(self.headers.get('Content-Length', 0))).decode('utf-8-sig'))
            answer = call(item)
        except (ValueError, AttributeError):
            answer = 'FALSE'
        body = (answer if isinstance(answer, str) else json.dumps(answer)).encode('utf-8')
        self.send_response(200)
        self.send_header('Content-Type', 'text/plain' if isinstance(answer, str) else 'application/json')
        self.send_header('Content-Length', str(len(body)))
        self.end_headers()
        self.wfile.write(body)


if __name__ == '__main__':
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8401
    ThreadingHTTPServer(('127.0.0.1', port), Handler).serve_forever()
