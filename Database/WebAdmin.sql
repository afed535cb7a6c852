-- WebAdmin database: parameters, messages, masters, registrations and OTPs

CREATE TABLE parameters (
    parameter_name varchar(100) PRIMARY KEY,
    parameter_value varchar(500)
);

INSERT INTO parameters (parameter_name, parameter_value) VALUES
('TERMS_AND_CONDITION_URL', '../Files/DisclaimerVTS.htm'),
('PWD_STRENGTH', 'Medium'),
('PASSWORD_LENGTH', '15'),
('VTS_OTP_AUTH', 'ON'),
('VTS_CAPTCHA', 'ON'),
('VTS_ACTIVATION', 'ON'),
('VTS_LOGIN_URL_POST_REGISTRATION', ''),
('VTS_REGISTRATION_MESSAGE', 'Thank you for registering. An activation link has been mailed to your e-mail ID.'),
('VTS_DEFAULT_GROUP_NUR', 'NUR'),
('VTS_OTP_LENGTH', '6'),
('VTS_OTP_MAX_ATTEMPTS', '3'),
('VTS_OTP_HEAD_MESSAGE', 'A one time password has been sent to your mobile number'),
('VTS_OTP_LABEL', 'Enter OTP'),
('VTS_OTP_SMS_TEXT_TEMPLATE', 'Your one time password for user registration is {0}'),
('VTS_OTP_SMS_SUBJECT_TEMPLATE', 'OTP {0}');

CREATE TABLE messages (
    message_code varchar(20) PRIMARY KEY,
    message_text varchar(500)
);

INSERT INTO messages (message_code, message_text) VALUES
('WAVTS1', 'User ID is available'),
('WAVTS2', 'User ID is not available'),
('WAVTS4', 'Mobile number is available'),
('WAVTS5', 'Mobile number is already registered'),
('WAVTS9', 'Password does not meet the password policy'),
('WAVTS10', 'Password and confirm password do not match'),
('WAVTS11', 'Invalid OTP, attempt'),
('WAVTS12', 'Maximum OTP attempts exceeded. Submit the form again for a new OTP'),
('WAVTS13', 'Please enter the OTP'),
('WAVTS15', 'Your registration is complete and your account is active'),
('WAVTS16', 'This activation link is invalid or has already been used'),
('WAVTS17', 'Your account has been activated'),
('WAVTS18', 'Date of birth cannot be in the future'),
('11005', 'The code entered does not match the image');

CREATE TABLE country_master (
    country_code varchar(5) PRIMARY KEY,
    country_name varchar(100) NOT NULL
);

INSERT INTO country_master VALUES ('IN', 'India'), ('GB', 'United Kingdom'), ('US', 'United States');

CREATE TABLE state_master (
    state_id serial PRIMARY KEY,
    state_name varchar(100) NOT NULL UNIQUE
);

INSERT INTO state_master (state_name) VALUES ('Karnataka'), ('Maharashtra');

CREATE TABLE city_master (
    city_id serial PRIMARY KEY,
    state_id int NOT NULL REFERENCES state_master,
    city_name varchar(100) NOT NULL,
    UNIQUE (state_id, city_name)
);

INSERT INTO city_master (state_id, city_name) VALUES (1, 'Bengaluru'), (1, 'Mysuru'), (2, 'Mumbai'), (2, 'Pune');

CREATE TABLE user_country (
    registration_id varchar(20) NOT NULL,
    country_code varchar(5) NOT NULL REFERENCES country_master
);

-- the page reads the columns by ordinal: keep their order
CREATE TABLE new_user_registration (
    user_reg_seq serial PRIMARY KEY,
    first_name varchar(100),
    last_name varchar(100),
    date_of_birth varchar(10),
    gender varchar(5),
    address_line1 varchar(100),
    address_line2 varchar(100),
    address_line3 varchar(100),
    pin_code varchar(10),
    city varchar(100),
    state varchar(100),
    phone varchar(20),
    fax varchar(20),
    mobile_no bytea,
    email_id bytea,
    occupation varchar(50),
    password varchar(50),
    activation_guid varchar(36) UNIQUE,
    status int NOT NULL,
    verified_by int,
    created_on timestamp NOT NULL DEFAULT now(),
    registration_id varchar(20) NOT NULL UNIQUE,
    group_id varchar(20)
);

CREATE TABLE otp (
    mobile_no varchar(20) NOT NULL,
    otp varchar(10) NOT NULL,
    created_on timestamp NOT NULL DEFAULT now()
);
