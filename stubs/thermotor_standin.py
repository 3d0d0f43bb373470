#!/usr/bin/env python3
"""Device stand-in: a plain stand-in for the Thermotor modules of an Orbitor arm (a device), not
part of the project.

It opens a pseudo-terminal, links its slave at the path that a Mover.cfg's <SerialPort> names, and
answers the Thermotor protocol v1.1 framing of Devices.ZenteNix Transport.cs (SmartSwitch 50/54/53
bytes, sync, sequence, checksum; addresses >= 128 are broadcast and get no reply) for the modules
that Mover.cfg lists: each motor's <Address> (Thermotor motor module, Devices.JalleVik
Thermotor.cs), the <Gripper>'s <Address> (servo gripper, Devices.ZenvaRen ThermotorGripper.cs, or a
Thermotor I/O module for an I/O gripper), the MoverLink power module at 32 (Devices.NorvoFen
ThermotorLink.cs) unless --no-link, and address 0, which the first motor answers when no module
sits there (it holds the factory Mover.cal in its EEPROM). Any other address never answers.

Behaviour: a move completes at once; codes 48..66 are the motor's queued commands and a Wait holds
the queue until a Go with matching flags. StopOn arms the next move to stop where (condition & mask)
== match, latching StopConditionNotMet (errorOnFinish) or StopConditionMet (errorOnNotFinish). A
packet repeated at once (a retry, or a broadcast sent twice) is answered again, not redone. Positions, settings, drive mode, user flags,
outputs/inputs, errors and EEPROM are kept per module. Geometry of each motor, with d = +1 or -1 the
direction of HomeDirection (IndexDirection) times the sign of CountsPerRevolution: the home sensor
input (bit HomeInput) is active where d_home * x >= 0 (x = shaft position in counts, the sensor edge
at 0; a HardStop motor instead has a wall at 0 on that side, seen as condition bit 0x40000); index
pulses (condition bit 0x20000) lie at d_index * CPR/4 + k * CPR. The counter starts at 0 half a
revolution off the sensor. Homing therefore measures OffsetToIndexPulse = d_index*CPR/4 + d_home
(Sensor) or d_index*CPR/4 (HardStop); the factory Mover.cal has that, with PositionAtIndexPulse =
d_index*CPR/4, so that after homing the counter equals x.
Plates: the gripper (servo or I/O) takes a plate of --plate-width mm when it closes after opening
wider than that, and leaves it when it opens; the I/O module raises input ObjectSensorInput while
it holds one. The MoverLink relay feeds the drive voltage (<DriveVoltage>) to the motors.

Usage: thermotor_standin.py Mover.cfg [-v] [--no-link] [--plate-width MM]
           [--bad-checksum ADDR] [--bad-sequence ADDR]
It prints "ready <pty>" once listening; SIGTERM or SIGINT removes the link and ends it.
--bad-checksum/--bad-sequence spoil the first reply from ADDR once (for tests of the framing).
"""
import argparse, os, pty, select, signal, struct, sys, tty
import xml.etree.ElementTree as ET

QUEUED = {48: '<H', 49: '<?', 50: '', 51: '<f', 52: '<H', 53: '<?fff', 54: '<i', 55: '<i',
          60: '<HH', 61: '<II??', 62: '<II', 64: '<iffff', 65: '<iffff', 66: '<ifff'}
INDEX, HARDSTOP = 0x20000, 0x40000
NO_KEY, QUEUE_FULL, NO_INDEX, NOT_MET, MET, END_OF_MEDIA = 34, 37, 40, 68, 69, 114


class Fail(Exception):
    def __init__(self, code):
        self.code = code


def text20(s):
    return s.encode('latin-1')[:20].ljust(20, b'\0')


def key20(a):
    return a[:20].split(b'\0')[0].decode('latin-1')


def checksum(data):
    c = 1
    for b in data:
        c = ((c << 1) | (c >> 15)) & 0xFFFF
        c ^= b
    return c


def sign(v):
    return -1 if v < 0 else 1


class Module:
    """What every Thermotor module answers: identity, outputs, settings, serial number."""
    ident, version, defaults = 'Thermotor', (2, 7), {}

    def __init__(self, bus, address):
        self.bus, self.address = bus, address
        self.serial = 'SI%03d' % address
        self.reset()

    def reset(self):
        self.settings = dict(self.defaults)
        self.outputs = 0

    def handle(self, msg):
        try:
            code = msg[0]
            if code in QUEUED and isinstance(self, Motor):
                return b'\0' + self.enqueue(code, struct.unpack_from(QUEUED[code], msg, 1))
            f = getattr(self, 'c%d' % code, None)
            return bytes([16]) if f is None else b'\0' + (f(msg[1:]) or b'')
        except struct.error:
            return bytes([17])
        except Fail as e:
            return bytes([e.code])

    def c0(self, a): return text20(self.ident)
    def c1(self, a): return struct.pack('<HH', 14, 13)
    def c2(self, a): return struct.pack('<HH', *self.version) + text20('standin')
    def c37(self, a): return struct.pack('<H', self.outputs)

    def c60(self, a):
        mask, bits = struct.unpack_from('<HH', a)
        self.outputs = (self.outputs & ~mask) | (bits & mask)

    def c91(self, a): return struct.pack('<f', self.setting(a))

    def c92(self, a):
        self.setting(a)
        self.settings[key20(a)] = struct.unpack_from('<f', a, 20)[0]

    def c93(self, a): return text20(self.serial)

    def setting(self, a):
        if key20(a) not in self.settings:
            raise Fail(NO_KEY)
        return self.settings[key20(a)]


class Motor(Module):
    """A Thermotor motor module (also the I/O module of an I/O gripper, with no axis wired)."""
    defaults = {'encoderCountsPerRev': 4000.0, 'driveVoltage': 24.0, 'maxVelocity': 100000.0,
                'maxAcceleration': 400000.0, 'maxJerk': 4000000.0, 'currentLimit': 5.0,
                'followingErrorLimit': 1000.0}
    eeprom_size = 4096

    def __init__(self, bus, address, cpr=4000, home=1, index=1, home_input=None, hard_stop=False):
        self.cpr, self.home, self.index_dir = abs(int(cpr)) or 4000, home, index
        self.home_input, self.hard_stop = home_input, hard_stop
        self.x = -home * self.cpr // 2                      # shaft position (counts)
        self.offset = -self.x                               # counter = x + offset
        self.commanded = 0
        self.eeprom, self.ee_pos = bytearray(self.eeprom_size), 0
        self.io, self.plate = False, False                  # io: the I/O module of an I/O gripper
        Module.__init__(self, bus, address)

    def reset(self):
        Module.reset(self)
        self.flags = self.error = self.drive = self.alignment = self.go = self.completions = 0
        self.watchdog, self.queue, self.stop_on = 0.0, [], None
        self.stop_reason, self.index_capture = (0, self.position), None
        self.force = {False: (0.3, 0.5), True: (0.3, 0.5)}

    @property
    def position(self):
        return self.x + self.offset

    def calibration(self):
        """The OffsetToIndexPulse and PositionAtIndexPulse that homing this motor measures."""
        at_index = self.index_dir * self.cpr // 4
        return at_index + (0 if self.hard_stop else self.home), at_index

    def inputs(self, x):
        bits = 0
        if self.home_input is not None and not self.hard_stop and self.home * x >= 0:
            bits |= 1 << self.home_input
        if self.io and self.plate:
            bits |= 1 << self.bus.sensor_input
        return bits

    def is_index(self, x):
        return (x - self.index_dir * self.cpr // 4) % self.cpr == 0

    def condition(self, x, wall=False):
        return self.inputs(x) | (INDEX if self.is_index(x) else 0) | (HARDSTOP if wall else 0) | self.go

    def enqueue(self, code, args):
        if len(self.queue) >= 64:
            raise Fail(QUEUE_FULL)
        self.queue.append((code, args))
        self.run()
        return b''

    def run(self):
        while self.queue and not self.error:
            code, args = self.queue[0]
            if code == 62 and (self.condition(self.x) & args[0]) != args[1]:
                return
            self.queue.pop(0)
            getattr(self, 'q%d' % code)(*args)

    def fail(self, code):
        self.error, self.queue = code, []

    def q48(self, method): self.alignment = 2
    def q49(self, on): pass
    def q50(self): self.completions = 0
    def q51(self, seconds): self.completions += 1
    def q52(self, mode): self.drive = mode
    def q53(self, closed, hold, move, duration): self.force[closed] = (hold, move)

    def q54(self, delta):
        self.offset += delta
        self.commanded += delta

    def q55(self, position):
        self.offset = position - self.x
        self.commanded = position

    def q60(self, mask, bits): self.c60(struct.pack('<HH', mask, bits))
    def q61(self, mask, match, error_on_finish, error_on_stop):
        self.stop_on = (mask, match, error_on_finish, error_on_stop)
    def q62(self, mask, match): pass
    def q64(self, target, *profile): self.move(target)
    def q65(self, delta, *profile): self.move(self.commanded + delta)
    def q66(self, target, *profile): self.move(target)

    def move(self, target):
        """Completes a move at once, stopping where an armed StopOn condition is met."""
        goal, x, wall, met = target - self.offset, self.x, False, False
        step = sign(goal - x)
        stop_on, self.stop_on = self.stop_on, None
        if self.hard_stop and self.home * goal > 0:
            goal, wall = 0, True
        if stop_on is None:
            self.capture_index(x, goal, step)
            x = goal
        else:
            while x != goal or (wall and not met):
                if x != goal:
                    x += step
                    self.capture_index(x - step, x, step)
                met = (self.condition(x, wall and x == goal) & stop_on[0]) == stop_on[1]
                if met or x == goal:
                    break
        self.x = x
        self.commanded = self.position
        self.stop_reason = (self.condition(x, wall and x == goal) if met else 0, self.position)
        self.completions += 1
        if stop_on is not None and ((stop_on[2] and not met) or (stop_on[3] and met)):
            self.fail(NOT_MET if not met else MET)

    def capture_index(self, start, end, step):
        """Latches the last index pulse passed going from start (excluded) to end."""
        if start == end:
            return
        phase = self.index_dir * self.cpr // 4
        last = end - (end - phase) % self.cpr if step > 0 else end + (phase - end) % self.cpr
        if (last > start) if step > 0 else (last < start):
            self.index_capture = last + self.offset

    def c8(self, a):
        self.go = struct.unpack_from('<I', a)[0]
        self.run()
        self.go = 0

    def c9(self, a):
        self.queue, self.stop_on, self.commanded = [], None, self.position

    def c10(self, a): return struct.pack('<H', self.flags)

    def c11(self, a):
        mask, value = struct.unpack_from('<HH', a)
        self.flags = (self.flags & ~mask) | (value & mask)

    def c12(self, a): self.watchdog = struct.unpack_from('<f', a)[0]
    def c16(self, a): self.error = 0
    def c17(self, a): return struct.pack('<H', self.error)

    def c28(self, a):
        """Plans a move over the unit path with a trapezoidal velocity profile."""
        v0, v1, vmax, amax, jmax = struct.unpack_from('<fffff', a)
        if vmax <= 0 or amax <= 0:
            raise Fail(41)
        v0, v1 = min(abs(v0), vmax), min(abs(v1), vmax)
        v0, v1 = min(v0, (v1 * v1 + 2 * amax) ** 0.5), min(v1, (v0 * v0 + 2 * amax) ** 0.5)
        peak = min(vmax, ((2 * amax + v0 * v0 + v1 * v1) / 2) ** 0.5)
        ramps = (2 * peak * peak - v0 * v0 - v1 * v1) / (2 * amax)
        t = (2 * peak - v0 - v1) / amax + max(0.0, 1 - ramps) / peak
        return struct.pack('<fffff', t, v0, v1, peak, amax)

    def c34(self, a): return struct.pack('<ff', *self.force[struct.unpack_from('<?', a)[0]])

    def c35(self, a):
        if self.index_capture is None:
            raise Fail(NO_INDEX)
        return struct.pack('<i', self.index_capture)

    def c36(self, a):
        return struct.pack('<ifff', 0, 0.2 if self.drive else 0.0, self.bus.motor_voltage(), 30.0)

    def c39(self, a):
        return struct.pack('<??HiiH', not self.queue, self.error != 0, self.completions & 0xFFFF,
                           self.position, self.commanded, self.inputs(self.x))

    def c40(self, a): return struct.pack('<Ii', *self.stop_reason)
    def c41(self, a): return struct.pack('<H', self.alignment)
    def c97(self, a): return struct.pack('<ii', len(self.eeprom), self.ee_pos)

    def c98(self, a):
        n = struct.unpack_from('<H', a)[0]
        if n > 32 or self.ee_pos + n > len(self.eeprom):
            raise Fail(END_OF_MEDIA)
        self.ee_pos += n
        return bytes(self.eeprom[self.ee_pos - n:self.ee_pos]).ljust(32, b'\0')

    def c99(self, a):
        pos = struct.unpack_from('<i', a)[0]
        if not 0 <= pos <= len(self.eeprom):
            raise Fail(END_OF_MEDIA)
        self.ee_pos = pos

    def c60(self, a):
        before = self.outputs
        Module.c60(self, a)
        bit = self.bus.actuator_output
        if self.io and (before ^ self.outputs) >> bit & 1:
            self.plate = self.bus.take_plate(not self.outputs >> bit & 1, self.plate, 1e9, 0)

    def store_file(self, name, data):
        """Writes one data file in the EEUtility layout: magic, length, 24-byte name, data."""
        image = struct.pack('<Ii24s', 0xDA1AC001, len(data), name.encode('latin-1')) + data
        self.eeprom[:len(image)] = image


class Gripper(Module):
    """A Thermotor servo gripper module; distances in mm."""
    ident, version = 'Thermotor Gripper', (3, 2)
    defaults = {'speed': 100.0, 'maxForce': 100.0}

    def reset(self):
        Module.reset(self)
        self.limits, self.distance, self.plate = (0.0, 130.0), 0.0, False

    def close(self):
        self.plate = self.bus.take_plate(True, self.plate, self.distance, self.limits[0])
        self.distance = self.bus.plate_width if self.plate else self.limits[0]

    def c44(self, a): return struct.pack('<??fH', True, True, self.distance, 0)
    def c45(self, a): return struct.pack('<ffHH', self.limits[0], self.limits[1], 0, self.outputs)
    def c46(self, a): return struct.pack('<ff', 30.0, 24.0)

    def c73(self, a):
        struct.unpack_from('<f', a)
        self.close()

    def c74(self, a):
        struct.unpack_from('<f', a)
        self.c75(struct.pack('<f', self.limits[1]))

    def c75(self, a):
        d = min(max(struct.unpack_from('<f', a)[0], self.limits[0]), self.limits[1])
        if self.plate and d < self.bus.plate_width:
            d = self.bus.plate_width
        self.plate, self.distance = self.plate and d <= self.bus.plate_width, d

    def c76(self, a): pass


class Link(Module):
    """The MoverLink power module: the relay that feeds the drive voltage, E-stop, liveman."""
    ident, version = 'MoverLink', (1, 4)
    defaults = {'livemanTimeout': 2.0}

    def reset(self):
        Module.reset(self)
        self.relay = False

    def c16(self, a): self.relay = struct.unpack_from('<?', a)[0]

    def c44(self, a):
        return struct.pack('<????f', True, True, False, self.relay, self.bus.motor_voltage())

    def c46(self, a): return struct.pack('<fff??', 30.0, 24.0, self.bus.motor_voltage(), True, True)


class Bus:
    """The serial line: parses what the host sends and lets the addressed module answer."""

    def __init__(self, cfg, args):
        root = ET.parse(cfg).getroot()
        local = lambda e: e.tag.split('}')[-1]
        kids = lambda e: list(e) if e is not None else []
        find = lambda e, name: next((c for c in kids(e) if local(c) == name), None)
        value = lambda e, name, default: (find(e, name).text or default) if find(e, name) is not None else default
        self.port, self.drive_voltage = value(root, 'SerialPort', 'COM1'), float(value(root, 'DriveVoltage', 24))
        self.plate_width, self.verbose = args.plate_width, args.verbose
        self.actuator_output = self.sensor_input = None
        self.modules, motors = {}, []
        for m in kids(find(root, 'Motors')):
            cpr = float(value(m, 'CountsPerRevolution', 4000)) * sign(float(value(m, 'EngineeringUnitsPerTurn', 1)))
            motors.append(Motor(self, int(value(m, 'Address', 0)), cpr,
                                sign(int(value(m, 'HomeDirection', 1)) * cpr), sign(int(value(m, 'IndexDirection', 1)) * cpr),
                                int(value(m, 'HomeInput', 0)), value(m, 'HomeMethod', 'Sensor') == 'HardStop'))
            self.modules.setdefault(motors[-1].address, motors[-1])
        gripper = find(root, 'Gripper')
        kind = '' if gripper is None else \
            (gripper.get('{http://www.w3.org/2001/XMLSchema-instance}type') or '') + value(gripper, 'GripperType', '')
        if 'IO' in kind or 'TruBalance' in kind or 'Air' in kind:
            self.actuator_output = int(value(gripper, 'GripperActuatorOutput', 0))
            self.sensor_input = int(value(gripper, 'ObjectSensorInput', 0))
            address = int(value(gripper, 'Address', 0))
            self.modules.setdefault(address, Motor(self, address)).io = True
        elif 'Servo' in kind or kind.startswith('OrbitorGripperConfiguration'):
            address = int(value(gripper, 'Address', 0))
            self.modules.setdefault(address, Gripper(self, address))
        self.link = None if args.no_link or 32 in self.modules else self.modules.setdefault(32, Link(self, 32))
        if motors and 0 not in self.modules:
            self.modules[0] = motors[0]
            cal = ''.join('<OrbitorMotorCalibration><Valid>true</Valid><OffsetToIndexPulse>%d</OffsetToIndexPulse>'
                          '<PositionAtIndexPulse>%d</PositionAtIndexPulse></OrbitorMotorCalibration>' % m.calibration()
                          for m in motors)
            motors[0].store_file('Mover.cal', ('<?xml version="1.0" encoding="utf-8"?>\n<OrbitorCalibration>'
                                               '<Motor>%s</Motor></OrbitorCalibration>\n' % cal).encode())
        self.spoil = {a: spoil for spoil, a in (('checksum', args.bad_checksum), ('sequence', args.bad_sequence))
                      if a is not None}
        self.buffer, self.last_packet, self.last_reply = bytearray(), None, None

    def motor_voltage(self):
        return self.drive_voltage if self.link is None or self.link.relay else 0.0

    def take_plate(self, closing, holding, opened, closed):
        """Closing jaws opened wider than a plate take one; opening jaws leave it."""
        if not closing:
            return False
        return holding or (self.plate_width > 0 and opened > self.plate_width > closed)

    def log(self, *words):
        if self.verbose:
            print(*words, file=sys.stderr, flush=True)

    def feed(self, data, write):
        self.buffer += data
        while self.buffer:
            b = self.buffer[0]
            if b in (0x50, 0x53, 0x54):                 # SmartSwitch: enable, packet prefix, mode
                if len(self.buffer) < 3:
                    return
                if sum(self.buffer[:3]) & 0xFF == 0:
                    self.log('smartswitch', self.buffer[:3].hex())
                    del self.buffer[:3]
                    continue
            elif b == 0xF8:
                if len(self.buffer) < 5:
                    return
                if self.buffer[1] == 0xAD:
                    n = 7 + self.buffer[4]
                    if len(self.buffer) < n:
                        return
                    packet = bytes(self.buffer[:n])
                    del self.buffer[:n]
                    self.packet(packet, write)
                    continue
            del self.buffer[0]                          # idle nulls and noise

    def packet(self, packet, write):
        if checksum(packet[2:-2]) != packet[-2] | packet[-1] << 8:
            return self.log('bad checksum', packet.hex())
        kind, sequence, address, message = packet[2] >> 4, packet[2] & 15, packet[3], packet[5:-2]
        if kind == 0xF:
            self.last_packet = None
            return self.log('sync')
        if kind != 0 or not message:
            return
        if packet == self.last_packet:                  # a retry or repeated broadcast: answer again, do not redo
            if address < 128 and self.last_reply:
                write(self.last_reply)
            return
        self.last_packet, self.last_reply = packet, None
        if address >= 128:
            for module in {id(m): m for m in self.modules.values()}.values():
                module.handle(message)
            return self.log('broadcast', address, message.hex())
        module = self.modules.get(address)
        if module is None:
            return self.log('no module at', address)
        body = module.handle(message)
        self.log('addr', address, 'cmd', message.hex(), '->', body.hex())
        self.last_reply = self.frame(sequence, address, body)
        spoil = self.spoil.pop(address, None)
        reply = bytearray(self.last_reply)
        if spoil == 'checksum':
            reply[-1] ^= 0xFF
        elif spoil == 'sequence':
            reply[2] = 0x10 | ((sequence + 1) & 15)
            reply[-2:] = struct.pack('<H', checksum(reply[2:-2]))
        write(bytes(reply))

    @staticmethod
    def frame(sequence, address, body):
        head = bytes([0x10 | sequence, address, len(body)]) + body
        return b'\xf8\xad' + head + struct.pack('<H', checksum(head))


def main():
    p = argparse.ArgumentParser(description='Thermotor module stand-in on a pseudo-terminal.')
    p.add_argument('config', help='path to Mover.cfg')
    p.add_argument('-v', '--verbose', action='store_true', help='log each packet to stderr')
    p.add_argument('--no-link', action='store_true', help='no MoverLink module at address 32')
    p.add_argument('--plate-width', type=float, default=85.5, help='plate width in mm (0: no plates)')
    p.add_argument('--bad-checksum', type=int, metavar='ADDR', help='spoil the checksum of the first reply from ADDR')
    p.add_argument('--bad-sequence', type=int, metavar='ADDR', help='spoil the sequence of the first reply from ADDR')
    args = p.parse_args()
    bus = Bus(args.config, args)
    master, slave = pty.openpty()
    tty.setraw(slave)                                   # the slave stays open so the line never hangs up
    if os.path.islink(bus.port):
        os.unlink(bus.port)
    os.symlink(os.ttyname(slave), bus.port)

    def stop(*_):
        if os.path.islink(bus.port) and os.readlink(bus.port) == os.ttyname(slave):
            os.unlink(bus.port)
        sys.exit(0)
    signal.signal(signal.SIGTERM, stop)
    signal.signal(signal.SIGINT, stop)
    print('ready', os.ttyname(slave), '->', bus.port, flush=True)
    write = lambda data: os.write(master, data)
    while True:
        if select.select([master], [], [], 0.02)[0]:
            bus.feed(os.read(master, 4096), write)
        elif bus.buffer:                                # a packet left unfinished: drop a byte, look again
            del bus.buffer[0]
            bus.feed(b'', write)


if __name__ == '__main__':
    main()
